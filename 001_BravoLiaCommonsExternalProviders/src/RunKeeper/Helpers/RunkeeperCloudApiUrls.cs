using System;

namespace BravoLia.Commons.ExternalProviders.RunKeeper.Helpers
{
    public static class RunkeeperCloudApiUrls
    {
        /// <summary>
        /// Base address without a trailing slash; paths are joined as absolute paths.
        /// </summary>
        public const string RunkeeperCloudUri = "https://api.runkeeper.com";

        public static Uri ProfileUri
        {
            get
            {
                // The leading slash makes the path replace any path on the base address.
                return new Uri(new Uri(RunkeeperCloudUri), "/profile");
            }
        }
    }
}
