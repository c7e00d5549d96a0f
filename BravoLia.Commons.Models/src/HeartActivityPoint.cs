/*
 * One heart sample: an integer value paired with its activity timestamp.
 */
namespace BravoLia.Commons.Models
{
    public class HeartActivityPoint
    {
        public double ActivityTimestamp { get; set; }
        public int Value { get; set; }
    }
}
