using BravoLia.Commons.ExternalProviders.Implements;
using BravoLia.Commons.ExternalProviders.Twitter.Helpers;
using BravoLia.Commons.ExternalProviders.Types;
using System.Threading.Tasks;

namespace BravoLia.Commons.ExternalProviders.Twitter
{
    /// <summary>
    /// Twitter Client. Activities are not posted from here: the app's own cloud shares them.
    /// </summary>
    public class Client : ILoadProfile
    {
        /// <summary>
        /// The whole Authorization header value, built by Utils.GetAccountSettingsAuthorizationHeader
        /// for the request LoadProfile makes, not a bare token.
        /// </summary>
        public string authorizationToken;
        public event LoadedDelegate OnLoaded;

        private ProfileData loadedProfile;
        private static Client _instance;
        /// <summary>
        /// Created on first access and shared afterwards.
        /// </summary>
        public static Client Instance { get { if (_instance == null) { _instance = new Client(); } return _instance; } }

        public async Task<ProfileData> LoadProfile()
        {
            // A cached profile is returned without a request, and OnLoaded still fires on every
            // call.
            if (this.loadedProfile != null)
            {
                this.OnLoaded?.Invoke(this, this.loadedProfile);
                return this.loadedProfile;
            }

            // When no user comes back, nothing is cached and OnLoaded does not fire, so the next
            // call asks again.
            var user = await TwitterCloudProxy.GetUserProfile(this.authorizationToken);
            if (user != null)
            {
                // An empty picture URL is stored as null.
                this.loadedProfile = new ProfileData(string.IsNullOrEmpty(user.profile_image_url_https) ? null : user.profile_image_url_https, user.name);
                this.OnLoaded?.Invoke(this, this.loadedProfile);
                return this.loadedProfile;
            }

            return null;
        }
    }
}
