/*
 * Fetches the RunKeeper profile for a bearer token. It sends a GET to
 * RunkeeperCloudApiUrls.ProfileUri through a new HttpClient and deserializes a successful JSON
 * reply into the RunKeeper User model. A non-success status or any exception gives null.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BravoLia.Commons.ExternalProviders.RunKeeper.Models;

namespace BravoLia.Commons.ExternalProviders.RunKeeper.Helpers
{
    public static class RunkeeperCloudProxy
    {
        public static async Task<User> GetUserProfile(string Bearer)
        {
            try
            {
                Uri RunkeeperProfileUri = RunkeeperCloudApiUrls.ProfileUri;
                using (HttpClient client = new HttpClient())
                {
                    // The token goes in the Authorization header as a Bearer credential, not in
                    // the query string as the Facebook proxy does it.
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Bearer);

                    HttpResponseMessage response = await client.GetAsync(RunkeeperProfileUri);
                    if (response.IsSuccessStatusCode)
                    {
                        string userJson = await response.Content.ReadAsStringAsync();

                        User rulr = JsonConvert.DeserializeObject<User>(userJson);

                        return rulr;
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
