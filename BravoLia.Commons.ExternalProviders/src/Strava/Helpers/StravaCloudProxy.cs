using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using BravoLia.Commons.ExternalProviders.Strava.Models;
using Newtonsoft.Json;

namespace BravoLia.Commons.ExternalProviders.Strava.Helpers
{
    /// <summary>
    /// Each call builds and disposes its own HttpClient and sends the access token as a Bearer
    /// token on that instance only.
    /// </summary>
    public static class StravaCloudProxy
    {
        /// <summary>
        /// Returns the authenticated athlete, or null on a non-success status or any exception.
        /// </summary>
        public static async Task<Athlete> GetUserProfile(string Bearer)
        {
            try
            {
                var uri = StravaCloudApiUrls.ProfileUri;

                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Bearer);

                    var response = await client.GetAsync(uri);

                    if (response.IsSuccessStatusCode)
                        return JsonConvert.DeserializeObject<Athlete>(await response.Content.ReadAsStringAsync());
                    else
                        return null;
                }
            }
            catch { return null; }
        }

        /// <summary>
        /// Creates a manual activity from the given form fields. Returns the id of the created
        /// activity, or null on a non-success status or any exception.
        /// </summary>
        public static async Task<long?> CreateUserActivity(Dictionary<string, string> fitnessActivity, string Bearer)
        {
            try
            {
                var uri = StravaCloudApiUrls.FitnessActivitiesUri;

                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Bearer);

                    // Strava takes the new activity's fields as form parameters.
                    var content = new FormUrlEncodedContent(fitnessActivity);

                    var response = await client.PostAsync(uri, content);

                    if (response.IsSuccessStatusCode)
                    {
                        // A success body that parses to null throws here and is caught below.
                        var activity = JsonConvert.DeserializeObject<Activity>(await response.Content.ReadAsStringAsync());
                        return activity.id;
                    }
                    else
                        return null;
                }
            }
            catch { return null; }
        }
    }
}
