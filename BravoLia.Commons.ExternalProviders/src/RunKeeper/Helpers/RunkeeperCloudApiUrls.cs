using System;

namespace BravoLia.Commons.ExternalProviders.RunKeeper.Helpers
{
    public static class RunkeeperCloudApiUrls
    {
        /// <summary>
        /// Base address without a trailing slash; paths are joined as absolute paths.
        /// BRAVOLIA_RUNKEEPER_URL replaces it (a trailing slash is dropped).
        /// </summary>
        public static readonly string RunkeeperCloudUri = Environment.GetEnvironmentVariable("BRAVOLIA_RUNKEEPER_URL")?.TrimEnd('/') ?? "https://api.runkeeper.com";

        public static Uri ProfileUri
        {
            get
            {
                // Appended to the whole base address, keeping any path it has.
                return new Uri(RunkeeperCloudUri + "/profile");
            }
        }
    }
}
