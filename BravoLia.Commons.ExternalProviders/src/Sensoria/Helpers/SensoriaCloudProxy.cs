/*
 * Calls the Sensoria cloud HTTP API for a signed-in user: one method reads the user profile, the
 * other posts a session and returns the new session id. Each call builds its own HttpClient, sends
 * the caller's token as a Bearer Authorization header, and parses the JSON body with
 * Newtonsoft.Json only when the status is a success. Any other status, and any exception thrown
 * along the way, ends as a null result. Nothing is shared between calls.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

using BravoLia.Commons.ExternalProviders.Sensoria.Models;

using Newtonsoft.Json;

using Sensoria.Api.Core.Models;

namespace BravoLia.Commons.ExternalProviders.Sensoria.Helpers
{
    public static class SensoriaCloudProxy
    {
        /// <summary>
        /// Interact with users API
        /// </summary>
        /// <param name="Bearer">Bearer token of the signed-in user</param>
        /// <returns>The user profile, or null on failure</returns>
        public static async Task<User> GetUserProfile(string Bearer)
        {
            // The catch-all turns network errors, timeouts and malformed JSON into null instead of
            // an exception.
            try
            {
                var uri = SensoriaCloudApiUrls.ProfileUri;

                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Bearer);

                    var response = await client.GetAsync(uri);

                    // A non-2xx status returns null without reading the body.
                    if (response.IsSuccessStatusCode)
                        return JsonConvert.DeserializeObject<User>(await response.Content.ReadAsStringAsync());
                    else
                        return null;
                }
            }
            catch { return null; }
        }


        /// <summary>
        /// Fitness activity
        /// </summary>
        /// <param name="fitnessActivity">Session to upload</param>
        /// <param name="Bearer">Bearer token of the signed-in user</param>
        /// <returns>The id of the created session, or null on failure</returns>
        public static async Task<int?> CreateUserActivity(Session fitnessActivity, string Bearer)
        {
            try
            {
                var uri = SensoriaCloudApiUrls.FitnessActivitiesUri;

                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Bearer);
                    // Default Newtonsoft settings are used, so the Session's property names become
                    // the JSON field names.
                    var serializedSession = JsonConvert.SerializeObject(fitnessActivity);

                    var content = new StringContent(serializedSession, System.Text.Encoding.UTF8, "application/json");

                    var response = await client.PostAsync(uri.ToString(), content);

                    if (response.IsSuccessStatusCode)
                    {
                        // The created Session arrives wrapped in an APIResult envelope; if
                        // APIResult is null, reading SessionId throws and the catch returns null.
                        var res = JsonConvert.DeserializeObject<SensoriaApiResult<Session>>(await response.Content.ReadAsStringAsync());
                        return res.APIResult.SessionId;
                    }
                    else
                        return null;
                }
            }
            catch { return null; }
        }
    }
}
