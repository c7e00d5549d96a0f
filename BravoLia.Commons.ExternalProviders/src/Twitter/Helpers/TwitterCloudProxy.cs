using System;
using System.Net.Http;
using System.Threading.Tasks;
using BravoLia.Commons.ExternalProviders.Twitter.Models;
using Newtonsoft.Json;

namespace BravoLia.Commons.ExternalProviders.Twitter.Helpers
{
    public static class TwitterCloudProxy
    {
        /// <summary>
        /// Returns the signed-in user, or null on a non-success status or any exception.
        /// </summary>
        /// <param name="authorizationHeader">The whole OAuth 1.0a Authorization header value, as
        /// Utils.GetAccountSettingsAuthorizationHeader builds it for this request</param>
        public static async Task<User> GetUserProfile(string authorizationHeader)
        {
            try
            {
                var uri = TwitterCloudApiUrls.VerifyCredentialsUri;

                using (var client = new HttpClient())
                {
                    // The value starts with "OAuth " and is sent as it stands.
                    client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", authorizationHeader);

                    var response = await client.GetAsync(uri);

                    if (response.IsSuccessStatusCode)
                        return JsonConvert.DeserializeObject<User>(await response.Content.ReadAsStringAsync());
                    else
                        return null;
                }
            }
            catch { return null; }
        }
    }
}
