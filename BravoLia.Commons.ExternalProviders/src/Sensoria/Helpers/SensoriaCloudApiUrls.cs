using System;

namespace BravoLia.Commons.ExternalProviders.Sensoria.Helpers
{
    /// <summary>
    /// Main URLs of the Sensoria cloud API
    /// </summary>
    public static class SensoriaCloudApiUrls
    {
        /// <summary>
        /// The sensoria server URI
        /// </summary>
        public static readonly string SensoriaCloudUri = Environment.GetEnvironmentVariable("BRAVOLIA_SENSORIA_URL") ?? "https://api.sensoriafitness.com";

        /// <summary>
        /// The fitness activities URI
        /// </summary>
        public static Uri FitnessActivitiesUri => new Uri(new Uri(SensoriaCloudUri), "api/1.0/session");

        /// <summary>
        /// The user profile URI
        /// </summary>
        public static Uri ProfileUri => new Uri(new Uri(SensoriaCloudUri), "api/1.0/me");
    }
}
