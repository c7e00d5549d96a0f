/*
 * Connects the shared FitnessActivity model to RunKeeper's web API, mapping it to and from
 * RunKeeper's own JSON shapes for reading, creating, updating, deleting and paged listing of
 * activities, for loading the user profile and for posting live activity data. Each request method
 * builds its own HttpClient and sends authorizationToken as a Bearer header, so the token must be
 * set before any call. Most methods both return their result and raise the matching event with the
 * same value. Exceptions inside their try blocks are swallowed into null, "", false or an empty
 * list. The profile is cached after its first successful load.
 */
using BravoLia.Commons.ExternalProviders.Implements;
using BravoLia.Commons.ExternalProviders.RunKeeper.Helpers;
using BravoLia.Commons.ExternalProviders.RunKeeper.Models;
using BravoLia.Commons.ExternalProviders.Types;
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.TypeLists;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace BravoLia.Commons.ExternalProviders.RunKeeper
{
    public class Client : IRead, ICreate, IDelete, IUpdate, IReadRange, ILoadProfile
    {
        /// <summary>
        /// Sent as the Bearer credential on every request. A missing or wrong token never throws
        /// from the request methods; it only shows up as their failure values.
        /// </summary>
        public string authorizationToken;

        static Client _instance = null;
        /// <summary>
        /// Creates the shared instance on first access. The constructor is public, so other
        /// instances, each with its own token and profile cache, can also exist.
        /// </summary>
        public static Client Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new Client();

                return _instance;
            }
        }

        #region IUserProfile

        /// <summary>
        /// Filled by the first successful LoadProfile. Later calls return it without a request,
        /// whatever token is set at that time.
        /// </summary>
        private ProfileData loadedProfile = null;

        public Client()
        {
        }

        public event LoadedDelegate OnLoaded;

        #endregion

        #region ILoadAsync

        /// <summary>
        /// On a cache hit it raises OnLoaded and returns at once. Otherwise it fetches through
        /// RunkeeperCloudProxy and caches and raises the result. If the proxy returns null, it
        /// returns null without raising OnLoaded. This method has no try block, so exceptions from
        /// the proxy reach the caller.
        /// </summary>
        public async Task<ProfileData> LoadProfile()
        {
            if (loadedProfile != null)
            {
                OnLoaded?.Invoke(this, loadedProfile);
                return loadedProfile;
            }

            Models.User _profile = await RunkeeperCloudProxy.GetUserProfile(authorizationToken);
            if (_profile != null)
            {
                // Uses the name field, or the profile field when name is null.
                loadedProfile = new ProfileData(_profile.normal_picture, _profile.name ?? _profile.profile);
                if (OnLoaded != null)
                    OnLoaded((ILoadProfile)this, loadedProfile);
                return loadedProfile;
            }

            return null;
        }

        #endregion

        #region IRead

        public event ReadDelegate OnRead;

        /// <summary>
        /// Fetches one activity by its resource path, which is appended to RunkeeperCloudUri. A
        /// non-success status leaves the result null. OnRead is raised with the same value that is
        /// returned.
        /// </summary>
        public async Task<Commons.Models.FitnessActivity> Read(string resource)
        {
            try
            {
                Commons.Models.FitnessActivity fa = null;

                // The tick-count query value makes each request URL different, so an earlier
                // cached response is not reused.
                Uri uri = new Uri(RunkeeperCloudApiUrls.RunkeeperCloudUri + resource + "?t=" + DateTime.Now.Ticks.ToString() );

                using (HttpClient hc = new HttpClient())
                {
                    hc.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", authorizationToken);
                    hc.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/vnd.com.runkeeper.FitnessActivity+json"));
                    hc.DefaultRequestHeaders.Add("Accept-Charset", "UTF-8");

                    var response = await hc.GetAsync(uri);
                    if (response.IsSuccessStatusCode == true)
                    {
                        string sContent = await response.Content.ReadAsStringAsync();
                        RunKeeper.FitnessActivity rkFA = JsonConvert.DeserializeObject<FitnessActivity>(sContent);
                        fa = FromRunKeeperActivity(rkFA);
                    }

                    OnRead?.Invoke(this, fa);
                }

                return fa;
            }
            catch
            {
                // Any exception thrown in the try block ends here, including one thrown by an
                // OnRead handler, so handlers can be called a second time, now with null.
                OnRead?.Invoke(this, null); 
                
                return null;
            }
        }

        /// <summary>
        /// Maps a RunKeeper activity to the shared model. start_time_DateTime.Value throws when the
        /// start time is missing, and Read catches that. The duration is truncated, so 1234.9
        /// becomes 1234 seconds. Climb and steps are always set to 0.
        /// </summary>
        Commons.Models.FitnessActivity FromRunKeeperActivity(RunKeeper.FitnessActivity rkActivity)
        {
            var f = new Commons.Models.FitnessActivity()
            {
                FitnessActivityTypeId = FitnessActivityType.GetTypeByInternalName(rkActivity.type).Id,
                FitnessActivityTypeOtherName = rkActivity.secondary_type,
                FitnessEquipmentTypeId = EquipmentType.GetEquipmentTypeByInternalName(rkActivity.equipment).Id,
                StartDate = rkActivity.start_time_DateTime.Value,
                TotalSeconds = (int)rkActivity.duration_Double,
                TotalDistance = rkActivity.total_distance_Double,
                TotalCalories = rkActivity.total_calories_Int,
                TotalClimb = 0,
                TotalSteps = 0,
                AverageHeartRate = rkActivity.average_heart_rate_int,
                Notes = rkActivity.notes,
                RunkeeperUrlId = rkActivity.uri
            };

            // Builds one point per path entry and stores a running distance on each. A hop is
            // added only when the previous point's type is 0, 1, 3 or 5. For example, types [0, 0,
            // 2, 0] with 100 between neighbours give 0, 100, 200, 200: the last hop starts at a
            // type-2 point, so it adds nothing.
            if (rkActivity.path != null)
            {
                var points = new FitnessActivityPoint[rkActivity.path.Count()];
                f.FitnessActivityPoints = points;

                FitnessActivityPoint previous = null;
                double distance = 0;

                for (int i = 0; i < rkActivity.path.Count(); i++)
                {
                    var rkPoint = rkActivity.path[i];

                    // PointType is found by matching the RunKeeper type string against the values
                    // of FitnessActivityPoint.Types. An unmatched string gives the default value
                    // of the key type.
                    points[i] = new FitnessActivityPoint()
                    {
                        ActivityTimestamp = rkPoint.timestamp,
                        Latitude = rkPoint.latitude,
                        Longitude = rkPoint.longitude,
                        Altitude = rkPoint.altitude,
                        PointType = FitnessActivityPoint.Types.FirstOrDefault(t => t.Value == rkPoint.type).Key
                    };

                    if (previous is null)
                        distance = 0;
                    else if (previous.PointType == 0 || previous.PointType == 1 || previous.PointType == 3 || previous.PointType == 5)
                        distance += points[i].DistanceFrom(previous);

                    previous = points[i];
                    points[i].DistanceCovered = distance;
                }
            }

            // Heart-rate samples are copied one to one, in order, with no filtering.
            if (rkActivity.heart_rate != null)
            {
                var hrPoints = new HeartActivityPoint[rkActivity.heart_rate.Count()];
                f.HeartActivityPoints = hrPoints;

                for (int i = 0; i < rkActivity.heart_rate.Count(); i++)
                {
                    hrPoints[i] = new HeartActivityPoint()
                    {
                        ActivityTimestamp = rkActivity.heart_rate[i].timestamp,
                        Value = rkActivity.heart_rate[i].heart_rate
                    };
                }
            }

            return f;
        }

        #endregion

        #region ICreate

        public event CreatedDelegate OnCreated;

        /// <summary>
        /// Maps the activity with ToNewRunKeeperActivity and POSTs it to /fitnessActivities. It
        /// returns the response Location exactly as the server sent it, or "" on a non-success
        /// status. If Location is absent, the dereference throws and the catch returns "".
        /// </summary>
        public async Task<string> Create(Commons.Models.FitnessActivity fa)
        {
            try
            {
                var newRunKeeperFA = ToNewRunKeeperActivity(fa);

                Uri uri = new Uri(RunkeeperCloudApiUrls.RunkeeperCloudUri + "/fitnessActivities");

                string sUri = "";

                using (HttpClient hc = new HttpClient())
                {
                    hc.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", authorizationToken);
                    hc.DefaultRequestHeaders.Add("Accept-Charset", "UTF-8");

                    HttpContent content = new StringContent(JsonConvert.SerializeObject(newRunKeeperFA));
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/vnd.com.runkeeper.NewFitnessActivity+json");

                    HttpResponseMessage response = await hc.PostAsync(uri, content);
                    if (response.IsSuccessStatusCode == true)
                        sUri = response.Headers.Location.OriginalString;
                    else
                        sUri = "";

                    OnCreated?.Invoke(this, sUri);
                }

                return sUri;
            }
            catch
            {
                OnCreated?.Invoke(this, "");

                return "";
            }
        }

        #endregion

        #region IDelete

        public event DeletedDelegate OnDeleted;

        /// <summary>
        /// Returns true only for a success status. Exceptions and failed statuses both give false,
        /// and OnDeleted receives the same value.
        /// </summary>
        public async Task<bool> Delete(string resource)
        {
            try
            {
                bool deleted = false;

                Uri uri = new Uri(RunkeeperCloudApiUrls.RunkeeperCloudUri + resource);

                using (HttpClient hc = new HttpClient())
                {
                    hc.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", authorizationToken);

                    var response = await hc.DeleteAsync(uri);
                    if (response.IsSuccessStatusCode == true)
                    {
                        deleted = true;
                    }

                    OnDeleted?.Invoke(this, deleted);
                }

                return deleted;
            }
            catch
            {
                OnDeleted?.Invoke(this, false);

                return false;
            }
        }

        #endregion

        #region IUpdate

        /// <summary>
        /// Builds the body used by Update. In this RunKeeper model the numeric fields are strings,
        /// so a null heart rate becomes "0". A null equipment id is looked up as 0. Points lacking
        /// latitude or longitude are dropped, and a missing altitude becomes 0.
        /// </summary>
        internal FitnessActivity ToRunKeeperActivity(Commons.Models.FitnessActivity fa)
        {
            var f = new RunKeeper.FitnessActivity()
            {
                type = FitnessActivityType.GetTypeById(fa.FitnessActivityTypeId).InternalName,
                secondary_type = fa.FitnessActivityTypeOtherName,
                equipment = EquipmentType.GetEquipmentTypeById(fa.FitnessEquipmentTypeId ?? 0).InternalName,
                start_time_DateTime = fa.StartDate.DateTime,
                duration = fa.TotalSeconds.ToString(),
                total_distance = fa.TotalDistance.ToString(),
                total_calories = fa.TotalCalories.ToString(),
                average_heart_rate = (fa.AverageHeartRate == null ? "0" : fa.AverageHeartRate.Value.ToString()),
                notes = fa.Notes
            };

            // Path and heart_rate are set only when the source list has items. If every point
            // lacks coordinates, path is still set, to an empty array.
            if (fa.FitnessActivityPoints != null && fa.FitnessActivityPoints.Count() > 0)
            {
                var coordinates = new List<RunKeeper.path>();

                foreach (var dp in fa.FitnessActivityPoints)
                {
                    if (dp.Latitude != null && dp.Longitude != null)
                    {
                        coordinates.Add(new RunKeeper.path()
                        {
                            altitude = dp.Altitude == null ? 0: dp.Altitude.Value,
                            longitude = dp.Longitude.Value,
                            latitude = dp.Latitude.Value,
                            timestamp = dp.ActivityTimestamp,
                            type = FitnessActivityPoint.GetPointTypeByKey(dp.PointType).Value
                        });
                    }
                }

                f.path = coordinates.ToArray();
            }

            if (fa.HeartActivityPoints != null && fa.HeartActivityPoints.Count() > 0)
            {
                var hrActivities = new List<RunKeeper.heartRate>();

                foreach (var ha in fa.HeartActivityPoints)
                {
                    hrActivities.Add(new heartRate()
                    {
                        timestamp = ha.ActivityTimestamp,
                        heart_rate = ha.Value
                    });
                }

                f.heart_rate = hrActivities.ToArray();
            }

            return f;
        }

        /// <summary>
        /// Builds the body used by Create. Numbers keep their own types, and social posting is
        /// turned off. Unlike ToRunKeeperActivity, path and heart_rate are built whenever their
        /// source lists are not null, even when empty.
        /// </summary>
        internal NewFitnessActivity ToNewRunKeeperActivity(Commons.Models.FitnessActivity fa)
        {
            var f = new RunKeeper.NewFitnessActivity()
            {
                type = FitnessActivityType.GetTypeById(fa.FitnessActivityTypeId).InternalName,
                secondary_type = fa.FitnessActivityTypeOtherName,
                equipment = EquipmentType.GetEquipmentTypeById(fa.FitnessEquipmentTypeId ?? 0).InternalName,
                start_time_DateTime = fa.StartDate.DateTime,
                duration = fa.TotalSeconds,
                total_distance = fa.TotalDistance,
                total_calories = fa.TotalCalories,
                average_heart_rate = (fa.AverageHeartRate == null ? 0 : fa.AverageHeartRate.Value),
                notes = fa.Notes,
                post_to_facebook = false,
                post_to_twitter = false
            };

            if (fa.FitnessActivityPoints != null)
            {
                var coordinates = new List<RunKeeper.path>();

                foreach (var dp in fa.FitnessActivityPoints)
                {
                    if (dp.Latitude != null && dp.Longitude != null)
                    {
                        coordinates.Add(new RunKeeper.path()
                        {
                            altitude = dp.Altitude == null ? 0 : dp.Altitude.Value,
                            longitude = dp.Longitude.Value,
                            latitude = dp.Latitude.Value,
                            timestamp = dp.ActivityTimestamp,
                            type = FitnessActivityPoint.GetPointTypeByKey(dp.PointType).Value
                        });
                    }
                }

                f.path = coordinates.ToArray();

                // Makes the last point the only "end": any earlier "end" becomes "gps", and the
                // final point is forced to "end". For example, [gps, end, gps] becomes [gps, gps,
                // end].
                int pc = f.path.Count();
                for ( int w = 0; w < pc; w++)
                {
                    if (w != pc -1 && f.path[w].type == "end")
                        f.path[w].type = "gps";

                    if (w == pc -1 && pc != 0)
                        f.path[w].type = "end";

                }

                // When no point had coordinates, path is set to null instead of an empty array. An
                // empty heart_rate array, by contrast, is left as it is.
                if (f.path.Count() == 0)
                    f.path = null;
            }

            if (fa.HeartActivityPoints != null)
            {
                var hrActivities = new List<RunKeeper.heartRate>();

                foreach (var ha in fa.HeartActivityPoints)
                {
                    hrActivities.Add(new heartRate()
                    {
                        timestamp = ha.ActivityTimestamp,
                        heart_rate = ha.Value
                    });
                }

                f.heart_rate = hrActivities.ToArray();
            }

            return f;
        }

        public event UpdatedDelegate OnUpdated;

        /// <summary>
        /// Sends the ToRunKeeperActivity body with PUT to the given resource and reports whether
        /// the status was a success. OnUpdated is raised after the HttpClient has been disposed.
        /// </summary>
        public async Task<bool> Update(string resource, Commons.Models.FitnessActivity fa)
        {
            try
            {
                var rkActivity = ToRunKeeperActivity(fa);

                Uri uri = new Uri(RunkeeperCloudApiUrls.RunkeeperCloudUri + resource);

                bool success = false;

                using (HttpClient hc = new HttpClient())
                {
                    hc.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", authorizationToken);
               
                    hc.DefaultRequestHeaders.Add("Accept-Charset", "UTF-8");

                    HttpContent content = new StringContent(JsonConvert.SerializeObject(rkActivity));
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/vnd.com.runkeeper.FitnessActivity+json");

                    HttpResponseMessage response = await hc.PutAsync(uri, content);
                    if (response.IsSuccessStatusCode == true)
                        success = true;
                    else
                        success = false;
                }

                OnUpdated?.Invoke(this, success);

                return success;
            }
            catch
            {
                OnUpdated?.Invoke(this, false);

                return false;
            }
        }

        #endregion

        #region IReadRange

        public event ReadRangeDelegate OnReadRange;

        /// <summary>
        /// index is sent as the page number and count as the page size. Every failure gives an
        /// empty list, never null. OnReadRange receives a list equal to the one returned.
        /// </summary>
        public async Task<List<Commons.Models.FitnessActivity>> ReadRange(int index, int count)
        {
            try
            {
                var feed = new List<Commons.Models.FitnessActivity>();

                Uri uri = new Uri(string.Format(RunkeeperCloudApiUrls.RunkeeperCloudUri + "/fitnessActivities?page={0}&pageSize={1}", index, count));

                using (HttpClient hc = new HttpClient())
                {
                    hc.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", authorizationToken);
                    hc.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/vnd.com.runkeeper.FitnessActivityFeed+json"));
                    hc.DefaultRequestHeaders.Add("Accept-Charset", "UTF-8");

                    var response = await hc.GetAsync(uri);
                    if (response.IsSuccessStatusCode == true)
                    {
                        string sContent = await response.Content.ReadAsStringAsync();
                        RunKeeper.FitnessActivityFeed rkFit = JsonConvert.DeserializeObject<FitnessActivityFeed>(sContent);

                        feed =  fromRunKeeperActivityFeed(rkFit);
                    }

                    OnReadRange?.Invoke(this, feed);
                }

                return feed;
            }
            catch
            {
                OnReadRange?.Invoke(this, new List<Commons.Models.FitnessActivity>());

                return new List<Commons.Models.FitnessActivity>();
            }
        }

        /// <summary>
        /// A null feed, null items or no items give an empty list. Each entry carries only its uri
        /// and start date, so full details need a Read with that uri. A missing start time throws,
        /// and ReadRange catches it.
        /// </summary>
        List<Commons.Models.FitnessActivity> fromRunKeeperActivityFeed(FitnessActivityFeed rkFeed)
        {
            List<Commons.Models.FitnessActivity> f = new List<Commons.Models.FitnessActivity>();

            if (rkFeed != null && rkFeed.items != null && rkFeed.items.Count() > 0)
            {
                foreach (var item in rkFeed.items)
                {
                    f.Add(new Commons.Models.FitnessActivity()
                    {
                        RunkeeperUrlId = item.uri,
                        StartDate = item.start_time_DateTime.Value
                    });
                }
            }

            return f;
        }

        #endregion
        
        #region Live activity

        /// <summary>
        /// Starts a live activity with a POST and raises no event. The Location header is resolved
        /// against the request URI, so relative and absolute values both work. Only its path part
        /// is returned, which LiveActivityUpdate and LiveActivityEnd then take as their resource.
        /// Failures return "".
        /// </summary>
        public async Task<string> LiveActivityBegin(LiveFitnessActivity begin)
        {
            try
            {
                Uri uri = new Uri(RunkeeperCloudApiUrls.RunkeeperCloudUri + "/fitnessActivities");

                string sUri = "";

                using (HttpClient hc = new HttpClient())
                {
                    hc.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", authorizationToken);
                    hc.DefaultRequestHeaders.Add("Accept-Charset", "UTF-8");

                    HttpContent content = new StringContent(JsonConvert.SerializeObject(begin));
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/vnd.com.runkeeper.LiveFitnessActivity+json");

                    HttpResponseMessage response = await hc.PostAsync(uri, content);
                    if (response.IsSuccessStatusCode == true)
                        sUri = new Uri(uri, response.Headers.Location).AbsolutePath.ToString();
                    else
                        sUri = "";
                }

                return sUri;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// POSTs, rather than PUTs, an update to the resource returned by LiveActivityBegin. It
        /// returns true only on a success status, false on any other status or exception, and
        /// raises no event.
        /// </summary>
        public async Task<bool> LiveActivityUpdate(string resource, LiveFitnessActivityUpdate update)
        {
            try
            {
                Uri uri = new Uri(RunkeeperCloudApiUrls.RunkeeperCloudUri + resource);
                
                using (HttpClient hc = new HttpClient())
                {
                    hc.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", authorizationToken);
                    hc.DefaultRequestHeaders.Add("Accept-Charset", "UTF-8");

                    HttpContent content = new StringContent(JsonConvert.SerializeObject(update));
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/vnd.com.runkeeper.LiveFitnessActivityUpdate+json");

                    HttpResponseMessage response = await hc.PostAsync(uri, content);
                    if (response.IsSuccessStatusCode == true)
                        return true;
                    else
                        return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sends the completion for a live activity to the same resource as the updates, after
        /// them. Like the update, it uses POST and returns false on any failure.
        /// </summary>
        public async Task<bool> LiveActivityEnd(string resource, LiveFitnessActivityCompletion end)
        {
            try
            {
                Uri uri = new Uri(RunkeeperCloudApiUrls.RunkeeperCloudUri + resource);

                using (HttpClient hc = new HttpClient())
                {
                    hc.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", authorizationToken);
                    hc.DefaultRequestHeaders.Add("Accept-Charset", "UTF-8");

                    HttpContent content = new StringContent(JsonConvert.SerializeObject(end));
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/vnd.com.runkeeper.LiveFitnessActivityCompletion+json");

                    HttpResponseMessage response = await hc.PostAsync(uri, content);
                    if (response.IsSuccessStatusCode == true)
                        return true;
                    else
                        return false;
                }
            }
            catch
            {
                return false;
            }
        }
        #endregion
    }
}
