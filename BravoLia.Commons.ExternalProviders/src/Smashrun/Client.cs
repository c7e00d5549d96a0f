/*
 * Converts a local fitness activity into a Smashrun session and uploads it, and loads the user's
 * Smashrun profile, through one shared client instance. Callers set authorizationToken before
 * calling LoadProfile or Create, because both pass it to SmashrunCloudProxy. LoadProfile caches
 * the first profile it builds and raises OnLoaded on every call that returns a profile. Create
 * raises OnCreated with the new id or an empty string. ToNewSmashrunFitnessActivity builds
 * column-oriented recordings: one list per key, with one entry per GPS point. Heart rate is
 * resampled to the nearest heart sample, and cadence is derived from step count deltas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BravoLia.Commons.Models;
using BravoLia.Commons.ExternalProviders.Implements;
using BravoLia.Commons.ExternalProviders.Smashrun.Helpers;
using BravoLia.Commons.ExternalProviders.Smashrun.Models;
using BravoLia.Commons.ExternalProviders.Types;

namespace BravoLia.Commons.ExternalProviders.Smashrun
{
    /// <summary>
    /// Smashrun Client
    /// </summary>
    public class Client : ICreate, ILoadProfile
    {
        /// <summary>
        /// Passed unchanged to every proxy call and never checked here, so it must be set before
        /// LoadProfile or Create.
        /// </summary>
        public string authorizationToken;
        /// <summary>
        /// Nothing in this class resets it, so once set, later LoadProfile calls return this
        /// profile even if authorizationToken changes.
        /// </summary>
        private  ProfileData loadedProfile;

        private static Client _instance;
        public static Client Instance
        {
            get
            {
                // Created on first access, and every later access returns the same object, so the
                // token and cached profile are shared by all callers.
                if (_instance==null)
                {
                    _instance = new Client();
                }
                return _instance;
            }
        }
     

        public event CreatedDelegate OnCreated;
        public event LoadedDelegate OnLoaded;

        public async Task<ProfileData> LoadProfile()
        {
            // Si ya habia perfil cargada
            if (loadedProfile!=null)
            {
                // A cached profile still raises OnLoaded, so subscribers are notified on every
                // call, not only on the first fetch.
                this.OnLoaded?.Invoke(this, this.loadedProfile);
                return this.loadedProfile;
            }

            // Reached only while nothing is cached. A null user leaves the cache empty, so the
            // next call asks the service again.
            var user = await SmashrunCloudProxy.GetUserProfile(this.authorizationToken);
            if (user != null)
            {
                // An empty picture URL is stored as null. The display name joins first and last
                // name with one space, so "A" and "B" give "A B".
                this.loadedProfile = new ProfileData(string.IsNullOrEmpty(user.PictureUrl) ? null : user.PictureUrl, user.FirstName + " " + user.LastName);
                this.OnLoaded?.Invoke(this, this.loadedProfile);
                return this.loadedProfile;
            }
            // No profile means OnLoaded is not raised.
            return null;
        }

        /// <summary>
        /// Create grom given fitness activity
        /// </summary>
        /// <param name="fa">fitness activity to create in external provider</param>
        /// <returns></returns>
        public async Task<string> Create(FitnessActivity fa)
        {
            var newSmashrunActivityId = await SmashrunCloudProxy.CreateUserActivity(ToNewSmashrunFitnessActivity(fa), this.authorizationToken);
            // When the proxy returns no id, the result is an empty string, and OnCreated still
            // receives it. Subscribers must treat "" as no created activity.
            var resultId = newSmashrunActivityId.HasValue ? newSmashrunActivityId.Value.ToString() : "";
            OnCreated?.Invoke(this, resultId);
            return resultId;
        }

        /// <summary>
        /// Create API Fitness activity from given fitness activity 
        /// </summary>
        /// <param name="fa"></param>
        /// <returns></returns>
        internal Session ToNewSmashrunFitnessActivity(BravoLia.Commons.Models.FitnessActivity fa)
        {
            // Convierte la actividad a json model de smashrun
            var newFitnessActivity = new Session();
            // The mapping ignores the given type id and always yields "running".
            newFitnessActivity.activityType = GetSmashrunActivityTypeId(fa.FitnessActivityTypeId);
            newFitnessActivity.startDateTimeLocal = fa.StartDate;
            newFitnessActivity.duration = fa.TotalSeconds;
            // Divided by 1000, so a total of 5230 is sent as 5.23. Point distances get the same
            // scaling below.
            newFitnessActivity.distance = fa.TotalDistance/1000.0;
            newFitnessActivity.notes = fa.Notes;
            newFitnessActivity.heartRateAverage = fa.AverageHeartRate;
            newFitnessActivity.externalId = fa.Id.ToString("N");
            newFitnessActivity.deviceType = "android";

            // Convierte los puntos de actividad
            var activitypoints = fa.FitnessActivityPoints?.ToList();
            var heartpoints = fa.HeartActivityPoints?.ToList();

            // Recordings are built only when at least one point has a latitude. The loop reads
            // Latitude.Value and Longitude.Value on every point, so every point is expected to
            // carry coordinates.
            var hasFitnessActivityPoints = activitypoints !=null && activitypoints?.Where(p=>p.Latitude.HasValue).Count() > 0;
            // The cadence column is added only when some point has a positive StepCount.
            var hasFitnessActivityCadence = activitypoints != null
                ? activitypoints?.Where(p => p.StepCount > 0).Count() > 0
                : false;

            var hasHeartActivityPoints = heartpoints != null && heartpoints?.Count() > 0;

            // Without GPS points the session carries only summary fields, and heart rate and
            // cadence samples are not sent either.
            if (hasFitnessActivityPoints == true )
            {
                // recordingKeys and recordingValues are parallel: the key at index k names the
                // column stored at recordingValues[k].
                newFitnessActivity.recordingKeys = new List<string>();
                newFitnessActivity.recordingValues = new List<List<double>>();

                // Distance = 0
                var iDistancia = 0;
                newFitnessActivity.recordingKeys.Add("distance");
                newFitnessActivity.recordingValues.Add(new List<double>());

                // Latitude = 1
                var iLatitud = 1;
                newFitnessActivity.recordingKeys.Add("latitude");
                newFitnessActivity.recordingValues.Add(new List<double>());

                // Longitude = 2
                var iLongitud = 2;
                newFitnessActivity.recordingKeys.Add("longitude");
                newFitnessActivity.recordingValues.Add(new List<double>());

                // 3 - time
                var iTime = 3;
                newFitnessActivity.recordingKeys.Add("clock");
                newFitnessActivity.recordingValues.Add(new List<double>());

                // 4 - hr
                var iHr = 4;
                if (hasHeartActivityPoints ==true )
                {
                    newFitnessActivity.recordingKeys.Add("heartRate");
                    newFitnessActivity.recordingValues.Add(new List<double>());
                }

                // 5 - cadence
                var iCadence = 5;
                
                if (hasFitnessActivityCadence == true)
                {
                    if (hasHeartActivityPoints==false)
                    {
                        // Cadence moves to index 4 when there is no heart rate column, keeping the
                        // columns contiguous: distance, latitude, longitude, clock, cadence.
                        iCadence = 4;
                    }
                    newFitnessActivity.recordingKeys.Add("cadence");
                    newFitnessActivity.recordingValues.Add(new List<double>());
                }

                newFitnessActivity.pauseIndexes = new List<int>();

                // Build each activity point
                var isNewSegment = false;
                var lastCadence = 0.0;
                FitnessActivityPoint lastPoint = null;
                for (int i = 0; i < activitypoints.Count(); i++)
                {
                    var currentPoint = activitypoints[i];

                    // Is a new segment, after a pause?
                    if (isNewSegment)
                    {
                        // Records the index of the first point after a Pause point, so a pause at
                        // point 7 adds 8. A pause on the last point adds nothing.
                        newFitnessActivity.pauseIndexes.Add(i);
                        isNewSegment = false;
                    }

                    // Add Activity points
                    newFitnessActivity.recordingValues[iDistancia].Add(currentPoint.DistanceCovered / 1000.0);
                    newFitnessActivity.recordingValues[iLatitud].Add(currentPoint.Latitude.Value);
                    newFitnessActivity.recordingValues[iLongitud].Add(currentPoint.Longitude.Value);
                    newFitnessActivity.recordingValues[iTime].Add(currentPoint.ActivityTimestamp);

                    // Add HR
                    if (hasHeartActivityPoints==true )
                    {
                        // Find closest point in HR Collection
                        var closestHR = heartpoints.Aggregate((x, y) => Math.Abs(x.ActivityTimestamp - currentPoint.ActivityTimestamp) < Math.Abs(y.ActivityTimestamp - currentPoint.ActivityTimestamp) ? x : y);
                        // The nearest heart sample is found by scanning all of them for the
                        // smallest absolute timestamp gap. Because the comparison is strict, a tie
                        // keeps the later sample.
                        newFitnessActivity.recordingValues[iHr].Add(closestHR.Value);
                    }

                    //Add cadence
                    if (hasFitnessActivityCadence == true)
                    {
                        // Actualiza cadance
                        lastCadence = CalculateCadence(lastPoint, currentPoint, lastCadence);
                        // Every GPS point gets a cadence value. A zero time gap repeats the
                        // previous one, which starts at 0.0.
                        newFitnessActivity.recordingValues[iCadence].Add(lastCadence);
                    }

                    // is a segment end point?
                    if (currentPoint.PointType == (short)FitnessActivityPointType.Pause)
                        isNewSegment = true;

                    // Almacena last point
                    lastPoint = currentPoint;
                }
            }

            return newFitnessActivity;
        }

        /// <summary>
        /// Calculate cadence from given last and current points and given last calculated cadence
        /// </summary>
        /// <param name="currentPoint"></param>
        /// <param name="lastPoint"></param>
        /// <param name="lastcadence"></param>
        private double CalculateCadence(FitnessActivityPoint lastPoint, FitnessActivityPoint currentPoint, double lastcadence)
        {
            double secondsDiffPrev = 0;
            double cadenceDiffPrev = 0;
            if (lastPoint == null)
            {
                // For the first point the deltas are measured from zero, using the point's own
                // timestamp and step count.
                secondsDiffPrev = currentPoint.ActivityTimestamp;
                cadenceDiffPrev = currentPoint.StepCount;
            }
            else
            {
                secondsDiffPrev = currentPoint.ActivityTimestamp - lastPoint.ActivityTimestamp;
                cadenceDiffPrev = currentPoint.StepCount - lastPoint.StepCount;
            }

            // A zero time gap returns the previous cadence instead of dividing by zero.
            if (secondsDiffPrev == 0)
            {
                return lastcadence;
            }
            // The step delta is halved, then scaled to a per-minute rate: 30 steps over 10 seconds
            // gives 15 * 60 / 10 = 90.
            return (cadenceDiffPrev / 2) * 60 / secondsDiffPrev;
        }

        private string GetSmashrunActivityTypeId(short prinovoFitnessActivityTypeId)
        {
            return "running";
        }

        /// <summary>
        /// Convert equipment type to Smashrun equipment
        /// </summary>
        /// <param name="prinovoFitnessActivityEquipmentId">Source equipment id</param>
        /// <returns></returns>
        private short? GetSensoriaEquipmentTypeId(short? prinovoFitnessActivityEquipmentId)
        {
            // Only 1 maps to a value, 1. Every other id, including null, yields null.
            switch (prinovoFitnessActivityEquipmentId)
            {
                case 1:
                    return 1;
                default:
                    return null;
            }
        }
    }
}
