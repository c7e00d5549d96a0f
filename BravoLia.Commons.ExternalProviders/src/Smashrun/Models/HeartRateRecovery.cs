/*
 * Heart-rate recovery entry of a Smashrun activity, pairing an integer duration with an integer
 * heart rate.
 */
namespace BravoLia.Commons.ExternalProviders.Smashrun.Models
{
    /// <summary>
    /// https://developer.smashrun.com/docs/api-object-model#activity-model
    /// </summary>
    public class HeartRateRecovery
    {
        public int duration { get; set; }
        public int heartRate { get; set; }
    }
}
