/*
 * Fetches a Facebook user's picture URL or name using an access token. Each method appends the
 * token to a FacebookCloudApiUrls address, sends a GET through a new HttpClient, and on a success
 * status deserializes the JSON into the Facebook User model. A non-success status and any
 * exception (a malformed Uri, a network error or a JSON parse error) all give null, so callers
 * cannot tell the failures apart.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BravoLia.Commons.ExternalProviders.Facebook.Models;

namespace BravoLia.Commons.ExternalProviders.Facebook.Helpers
{
    public static class FacebookCloudProxy
    {
        public static async Task<string> GetProfilePictureUri(string Bearer)
        {
            try
            {
                // The picture address already has a query string, so the token joins with '&';
                // ProfileUri has none and uses '?' instead.
                Uri facebookProfilePictureUri = new Uri(FacebookCloudApiUrls.ProfilePictureUri.ToString() + "&access_token=" + Bearer);
                using (HttpClient client = new HttpClient())
                {
                    HttpResponseMessage response = await client.GetAsync(facebookProfilePictureUri);
                    if (response.IsSuccessStatusCode)
                    {
                        string userJson = await response.Content.ReadAsStringAsync();

                        User ui = JsonConvert.DeserializeObject<User>(userJson);

                        // If the reply has no data object, the null dereference is caught below
                        // and the method returns null.
                        return ui.data.url;
                    }
                    return null;
                }
            }
            catch
            {
                return null;
            }
        }
        public static async Task<string> GetProfileName(string Bearer)
        {
            try
            {
                Uri facebookProfileUri = new Uri(FacebookCloudApiUrls.ProfileUri.ToString() + "?access_token=" + Bearer);
                using (HttpClient client = new HttpClient())
                {
                    HttpResponseMessage response = await client.GetAsync(facebookProfileUri);
                    if (response.IsSuccessStatusCode)
                    {
                        string userJson = await response.Content.ReadAsStringAsync();

                        User ui = JsonConvert.DeserializeObject<User>(userJson);

                        return ui.name;
                    }
                    return null;
                }
            }
            catch
            {
                return null;
            }
        }
    }
}
