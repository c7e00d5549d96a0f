using System;

namespace BravoLia.Commons.ExternalProviders.Twitter.Helpers
{
    /// <summary>
    /// Main URLs of the Twitter API
    /// </summary>
    public static class TwitterCloudApiUrls
    {
        /// <summary>
        /// The Twitter API server URI. BRAVOLIA_TWITTER_URL replaces it; it must end with "/" so
        /// the relative paths below are appended to it.
        /// </summary>
        public static readonly string TwitterCloudUri = Environment.GetEnvironmentVariable("BRAVOLIA_TWITTER_URL") ?? "https://api.twitter.com/";

        /// <summary>
        /// The account URI that returns the signed-in user's profile
        /// </summary>
        public static Uri VerifyCredentialsUri => new Uri(new Uri(TwitterCloudUri), "1.1/account/verify_credentials.json");
    }
}
