using System;

namespace BravoLia.Commons.ExternalProviders.Strava.Helpers
{
    /// <summary>
    /// Main URLs of the Strava API
    /// </summary>
    public static class StravaCloudApiUrls
    {
        /// <summary>
        /// The Strava server URI. BRAVOLIA_STRAVA_URL replaces it; it must end with "/" so the
        /// relative paths below are appended to it.
        /// </summary>
        public static readonly string StravaCloudUri = Environment.GetEnvironmentVariable("BRAVOLIA_STRAVA_URL") ?? "https://www.strava.com/";

        /// <summary>
        /// The activities URI, where a manual activity is created
        /// </summary>
        public static Uri FitnessActivitiesUri => new Uri(new Uri(StravaCloudUri), "api/v3/activities");

        /// <summary>
        /// The authenticated athlete URI
        /// </summary>
        public static Uri ProfileUri => new Uri(new Uri(StravaCloudUri), "api/v3/athlete");
    }
}
