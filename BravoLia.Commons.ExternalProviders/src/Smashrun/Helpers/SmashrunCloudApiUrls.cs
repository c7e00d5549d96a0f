/*
 * Builds the Smashrun endpoint URIs from a base address read once from BRAVOLIA_SMASHRUN_URL,
 * falling back to the public API host when that variable is unset.
 */
using System;

namespace BravoLia.Commons.ExternalProviders.Smashrun.Helpers
{
    public static class SmashrunCloudApiUrls
    {
        public static readonly string SmashrunCloudUri = Environment.GetEnvironmentVariable("BRAVOLIA_SMASHRUN_URL") ?? "https://api.smashrun.com";

        public static Uri FitnessActivitiesUri
        {
            get
            {
                Uri smashrun_uri = new Uri(SmashrunCloudUri);
                // Relative resolution replaces the base's last path segment unless the base ends
                // in a slash.
                return new Uri(smashrun_uri, "v1/my/activities/");
            }
        }


        public static Uri ProfileUri
        {
            get
            {
                Uri smashrun_uri = new Uri(SmashrunCloudUri);
                return new Uri(smashrun_uri, "v1/my/userinfo");
            }
        }
    }
}
