/*
 * Builds Facebook Graph v2.2 endpoint Uris from a base address read once from
 * BRAVOLIA_FACEBOOK_URL, with trailing slashes trimmed, or else the public Graph host. Each
 * property returns a new Uri, and the picture one already carries a query string.
 */
using System;

namespace BravoLia.Commons.ExternalProviders.Facebook.Helpers
{
    public static class FacebookCloudApiUrls
    {
        public static readonly string FacebookCloudUri = Environment.GetEnvironmentVariable("BRAVOLIA_FACEBOOK_URL")?.TrimEnd('/') ?? "https://graph.facebook.com";
        public static Uri ProfilePictureUri
        {
            get
            {
                return new Uri(FacebookCloudUri + "/v2.2/me/picture?type=large&redirect=false");
            }
        }
        public static Uri ProfileUri
        {
            get
            {
                return new Uri(FacebookCloudUri + "/v2.2/me");
            }
        }
    }
}
