/*
 * Calls the Smashrun API with a caller-supplied bearer token, either reading the signed-in user's
 * profile or posting a new activity. Each call creates and disposes its own HttpClient and uses
 * Newtonsoft for JSON. Any non-success status or caught exception becomes a null result, so
 * callers cannot tell a rejected token from a network or parsing failure.
 */
using BravoLia.Commons.ExternalProviders.Smashrun.Models;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace BravoLia.Commons.ExternalProviders.Smashrun.Helpers
{
    public static class SmashrunCloudProxy
    {
        

        public static async Task<User> GetUserProfile(string Bearer)
        {
            try
            {
                Uri url = SmashrunCloudApiUrls.ProfileUri;
                using (var client = new HttpClient())
                {

                    client.DefaultRequestHeaders.Authorization =
                      new AuthenticationHeaderValue("Bearer", Bearer);

                    HttpResponseMessage response = await client.GetAsync(url);

                    if (response.IsSuccessStatusCode)
                    {
                        // Parse the response body.
                        string s = await response.Content
                              .ReadAsStringAsync();
                        User user = JsonConvert.DeserializeObject<User>(s);
                        return user;
                    }
                    else return null;
                }
            }
            catch 
            {
                // Exceptions land here, including a malformed base URL or unreadable JSON, and
                // return null.
                return null;
            }
            
        }

        public static async Task<int?> CreateUserActivity(Session fitnessActivity, string Bearer)
        {
            // This lookup sits outside the try block, so a malformed base URL throws to the caller
            // instead of returning null.
            Uri url = SmashrunCloudApiUrls.FitnessActivitiesUri;
            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization =
                      new AuthenticationHeaderValue("Bearer", Bearer);

                    var httpContent = new StringContent(JsonConvert.SerializeObject(fitnessActivity), Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await client.PostAsync(url.ToString(), httpContent);

                    if (response.IsSuccessStatusCode)
                    {
                        // Parse the response body.
                        string s = await response.Content.ReadAsStringAsync();
                        Session api_response = JsonConvert.DeserializeObject<Session>(s);
                        // The reply is read back as a Session and only activityIds is used: [812,
                        // 813] returns 812, while a missing or empty list returns null.
                        if (api_response.activityIds != null && api_response.activityIds.Count >= 1)
                        {
                          return  api_response.activityIds.First();
                        }
                        else return null;
                    }
                    return null;
                }

                
            }
            catch (Exception)
            {
                return null;
            }
            
        }

        
    }
}
