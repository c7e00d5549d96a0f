/*
 * Pairs a short numeric activity type identifier with its text description.
 */
namespace BravoLia.Commons.ExternalProviders.Sensoria.Models
{
    public class ActivityType
    {
        public short ActivityTypeId { get; set; }

        public string Description { get; set; }
    }
}
