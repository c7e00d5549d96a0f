namespace BravoLia.Commons.Models
{
    /// <summary>
    /// One of the user's linked login providers together with its tokens.
    /// </summary>
    public class SocialLogin
    {
        /// <summary>
        /// This is a marker value rather than a provider, used in the same field to flag a login
        /// that has to be renewed.
        /// </summary>
        public const string LOGINPROVIDER_REQUIRE_RENEWAL = "<require-renewal>";
        public const string LOGINPROVIDER_FACEBOOK = "Facebook";
        public const string LOGINPROVIDER_TWITTER = "Twitter";
        public const string LOGINPROVIDER_RUNKEEPER = "Runkeeper";
        public const string LOGINPROVIDER_SENSORIA = "Sensoria";
        public const string LOGINPROVIDER_STRAVA = "Strava";
        public const string LOGINPROVIDER_SMASHRUN = "Smashrun";

        /// <summary>
        /// The authentication providers code
        /// </summary>
        /// <value>The login provider.</value>
        public string LoginProvider { get; set; }

        /// <summary>
        /// Social network custom profile Url - if exists
        /// </summary>
        public string ProfileUrl { get; set; }

        /// <summary>
        /// The access token generated upon successful authentication
        /// </summary>
        /// <value>The access token.</value>
        public string AccessToken { get; set; }

        /// <summary>
        /// A secret that should be passed to the client to store and use along with the AccessToken when making Authenticated Requests (Twitter and Yammer only)
        /// </summary>
        /// <value>The access token secret.</value>
        public string AccessTokenSecret { get; set; }

        /// <summary>
        /// The user session reference
        /// </summary>
        /// <value>The provider key.</value>
        public string ProviderKey { get; set; }
    }
}
