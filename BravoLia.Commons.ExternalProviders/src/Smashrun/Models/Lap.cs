/*
 * Lap entry of a Smashrun activity, made of a lap type string and the distance at which the lap
 * ends.
 */
namespace BravoLia.Commons.ExternalProviders.Smashrun.Models
{
    /// <summary>
    /// https://developer.smashrun.com/docs/api-object-model#activity-model
    /// </summary>
    public class Lap
    {
        public string lapType { get; set; }
        public double endDistance { get; set; }
        
    }
}
