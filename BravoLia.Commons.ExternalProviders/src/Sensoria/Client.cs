/*
 * Builds a session from a local fitness activity and uploads it through the SensoriaCloudProxy
 * helper, and loads and caches the user's profile through the same helper. authorizationToken must
 * be set before either call, because it is passed to every proxy request.
 * ToNewSensoriaFitnessActivity walks the activity points once, opening and closing segments at
 * pause points and filling timestamp-keyed telemetry dictionaries. EnsureManualActivity adds
 * whole-activity totals for any series the points lack, and EnsureZeroListNullable finally
 * replaces empty series with null.
 */
using BravoLia.Commons.ExternalProviders.Implements;
using BravoLia.Commons.ExternalProviders.Sensoria.Models;
using BravoLia.Commons.ExternalProviders.Types;
using BravoLia.Commons.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BravoLia.Commons.ExternalProviders.Sensoria
{
    /// <summary>
    /// Implements both provider interfaces; the lazily created Instance is shared, so the token and
    /// the cached profile are shared too.
    /// </summary>
    public class Client : ICreate, ILoadProfile
    {
        public string authorizationToken;
        public event CreatedDelegate OnCreated;
        public event LoadedDelegate OnLoaded;

        /// <summary>
        /// Once set, LoadProfile returns this and never asks the proxy again; nothing in this class
        /// clears it.
        /// </summary>
        private ProfileData loadedProfile;
        private static Client _instance;
        public static Client Instance { get { if (_instance == null) { _instance = new Client(); } return _instance; } }
        /// <summary>
        /// Raises OnLoaded for both cached and freshly loaded profiles, but returns null without
        /// raising it when the proxy yields no user.
        /// </summary>
        public async Task<ProfileData> LoadProfile()
        {
            if (this.loadedProfile != null)
            {
                if (this.OnLoaded != null) { this.OnLoaded(this, this.loadedProfile); }
                return this.loadedProfile;
            }

            var user = await Helpers.SensoriaCloudProxy.GetUserProfile(this.authorizationToken);
            if(user!=null)
            {
                // An empty picture URL is stored as null, and the name is first and last joined by
                // a space, so "Ana" with an empty last name gives "Ana ".
                this.loadedProfile = new ProfileData(string.IsNullOrEmpty(user.PictureUrl) ? null : user.PictureUrl, user.FirstName + " " + user.LastName);
                if (this.OnLoaded != null) { this.OnLoaded(this, this.loadedProfile); }
                return this.loadedProfile;
            }

            return null;
        }
        /// <summary>
        /// A null id from the proxy becomes an empty string, and OnCreated is still raised with
        /// that value.
        /// </summary>
        public async Task<string> Create(FitnessActivity fa)
        {
            var id = await Helpers.SensoriaCloudProxy.CreateUserActivity(ToNewSensoriaFitnessActivity(fa), this.authorizationToken);
            var rid = id.HasValue ? id.Value.ToString() : "";
            
            if (this.OnCreated != null) { this.OnCreated(this, rid); }
            return rid;
        }

        internal Session ToNewSensoriaFitnessActivity(FitnessActivity fa)
        {
            var nfa = new Session();
            nfa.Category = SessionCategory.Personal;
            nfa.ActivityTypeId = GetSensoriaActivityTypeId(fa.FitnessActivityTypeId);
            nfa.RecordedDateTime = fa.StartDate;

            nfa.MetaData = new SessionMetaData();
            nfa.MetaData.LocalId = fa.Id;
            nfa.MetaData.SurfaceId = GetSensoriaEquipmentTypeId(fa.FitnessEquipmentTypeId);
            nfa.MetaData.Title = "recorded via prinovo runner";
            nfa.MetaData.Description = fa.Notes;
            nfa.MetaData.Tags.Add("prinovo");
            nfa.MetaData.Tags.Add("windowsphone");

            // One split spanning StartDate to StartDate plus TotalSeconds, for example 1800
            // seconds gives an end 30 minutes later; points beyond it extend it below.
            nfa.Splits = new List<Models.Split>(1);
            var _split = new Models.Split();
            _split.Start = fa.StartDate;
            _split.End = fa.StartDate.AddSeconds(fa.TotalSeconds);
            nfa.Splits.Add(_split);
            _split.Segments = new List<Segment>();

            Segment currentSegment = null;
            // Every series is keyed by absolute time with a list of values; the Contains checks
            // keep only the first value for a repeated timestamp.
            var cals = new Dictionary<DateTimeOffset, List<double>>();
            var dist = new Dictionary<DateTimeOffset, List<double>>();
            var paces = new Dictionary<DateTimeOffset, List<double>>();
            nfa.Telemetry = new Telemetry();
            nfa.Telemetry.distance = dist;
            nfa.Telemetry.calories = cals;
            nfa.Telemetry.pace = paces;

            var fpa = fa.FitnessActivityPoints;
            var hpa = fa.HeartActivityPoints;
            if (fpa != null && fpa.Count() > 0)
            {
                var steps = new Dictionary<DateTimeOffset, List<double>>();
                var locations = new Dictionary<DateTimeOffset, List<double>>();
                var elevations = new Dictionary<DateTimeOffset, List<double>>();
                nfa.Telemetry.location = locations;
                nfa.Telemetry.elevation = elevations;
                nfa.Telemetry.stepCount = steps;

                bool isnewsegment = true;
                // Despite the names, these are true when at least one point carries calories or
                // distance; then per-point values are recorded, otherwise a single total is added.
                var skipcals = fpa.Where(p => p.CaloriesBurned > 0).Count() > 0;
                var skipdistance = fpa.Where(p => p.DistanceCovered > 0).Count() > 0;
                double cumulativetraveltime = 0.0;
                double pausedtraveltime = 0.0;
                // Runs before the loop on still-empty dictionaries, so its Add calls cannot
                // collide with keys from the points.
                this.EnsureManualActivity(fa, skipcals, skipdistance, cals, dist, paces);
                FitnessActivityPoint fap = null;
                foreach (var afap in fpa)
                {
                    fap = afap;
                    if (isnewsegment)
                    {
                        currentSegment = new Segment();
                        // The first segment starts at the split start; later ones start at the
                        // timestamp of the first point after a pause.
                        currentSegment.Start = _split.Segments.Count <= 0 ? _split.Start : fa.StartDate.AddSeconds(afap.ActivityTimestamp);
                        // Adds the paused gap to the time excluded from pace: a pause point at 600
                        // s followed by a point at 660 s adds 60.
                        cumulativetraveltime += (_split.Segments.Count > 0 ? (afap.ActivityTimestamp - pausedtraveltime) : 0);
                        isnewsegment = false;
                    }

                    var timestamp = fa.StartDate.AddSeconds(afap.ActivityTimestamp);
                    if (afap.Latitude != null && afap.Longitude != null)
                    {
                        if (!locations.Keys.Contains(timestamp))
                        {
                            var loc = new List<double>(); loc.Add(afap.Latitude.Value); loc.Add(afap.Longitude.Value);
                            locations.Add(timestamp, loc);
                        }
                    }

                    if (afap.Altitude != null && !elevations.Keys.Contains(timestamp))
                    {
                        var elevation = new List<double>(); elevation.Add(afap.Altitude.Value);
                        elevations.Add(timestamp, elevation);
                    }

                    if (skipcals && !cals.Keys.Contains(timestamp)) { var a = new List<double>(); a.Add(afap.CaloriesBurned); cals.Add(timestamp, a); }
                    if (skipdistance && !dist.Keys.Contains(timestamp)) { var a = new List<double>(); a.Add(afap.DistanceCovered); dist.Add(timestamp, a); }
                    if (afap.StepCount > 0 && !steps.Keys.Contains(timestamp)) { var a = new List<double>(); a.Add(afap.StepCount); steps.Add(timestamp, a); }
                    if (skipdistance)
                    {
                        if (afap.DistanceCovered > 0 && !paces.Keys.Contains(timestamp))
                        {
                            // Pace uses moving time over distance, scaled by 1000 and divided by
                            // 60; a point at 660 s with 60 s paused and 2000 distance gives (600 /
                            // 2000) * 1000 / 60 = 5.0.
                            var a = new List<double>(); a.Add((((afap.ActivityTimestamp - cumulativetraveltime) / afap.DistanceCovered) * 1000.0) / 60.0);
                            paces.Add(timestamp, a);
                        }
                    }

                    // A pause point is recorded in telemetry first, then closes the segment at its
                    // own timestamp; the next point opens a new segment.
                    if (afap.PointType == (int)FitnessActivityPointType.Pause)
                    {
                        pausedtraveltime = afap.ActivityTimestamp;
                        currentSegment.End = fa.StartDate.AddSeconds(afap.ActivityTimestamp);
                        _split.Segments.Add(currentSegment);
                        isnewsegment = true;
                    }
                }

                // Closes the segment still open when the last point is not a pause; a trailing
                // pause has already closed and added it.
                if (!isnewsegment)
                {
                    currentSegment.End = fa.StartDate.AddSeconds(fap.ActivityTimestamp);
                    _split.Segments.Add(currentSegment);
                }

                // If the points run past the declared duration, the split end and the last
                // segment's end move to the final point's time; after a trailing pause this
                // updates the segment already in the list.
                if (fa.StartDate.AddSeconds(fap.ActivityTimestamp) > _split.End)
                {
                    _split.End = currentSegment.End = fa.StartDate.AddSeconds(fap.ActivityTimestamp);
                }
            }
            else
            {
                // Without points the activity is one segment covering the whole split, carrying
                // only the totals.
                currentSegment = new Segment();
                currentSegment.Start = _split.Start;
                currentSegment.End = _split.End;
                _split.Segments.Add(currentSegment);
                this.EnsureManualActivity(fa, false, false, cals, dist, paces);
            }

            if (hpa != null && hpa.Count() > 0)
            {
                var heartRate = new Dictionary<DateTimeOffset, List<double>>();
                nfa.Telemetry.heartRate = heartRate;
                foreach (var i in hpa)
                {
                    var timestamp = fa.StartDate.AddSeconds(i.ActivityTimestamp);
                    // Heart-rate samples are kept only if they fall inside some segment, bounds
                    // included, so samples taken during pauses are dropped.
                    if (IsHRMIntoAnySegments(_split.Segments, timestamp) && !heartRate.ContainsKey(timestamp))
                    {
                        var a = new List<double>(); a.Add(i.Value);
                        heartRate.Add(timestamp, a);
                    }
                }
            }
            else if (fa.AverageHeartRate != null)
            {
                if (fa.AverageHeartRate.Value > 0)
                {
                    var heartRate = new Dictionary<DateTimeOffset, List<double>>();
                    nfa.Telemetry.heartRate = heartRate;
                    var a = new List<double>(); a.Add(fa.AverageHeartRate.Value);
                    // The average heart rate becomes a single sample at the activity's end time.
                    heartRate.Add(fa.StartDate.AddSeconds(fa.TotalSeconds), a);
                }
            }

            // heartRate is not among the series nulled here, so it stays an empty dictionary if no
            // sample fell inside a segment.
            this.EnsureZeroListNullable(nfa.Telemetry);
            return nfa;
        }
        private void EnsureZeroListNullable(Telemetry telemetry)
        {
            if (telemetry.distance != null && telemetry.distance.Count == 0) { telemetry.distance = null; }
            if (telemetry.calories != null && telemetry.calories.Count == 0) { telemetry.calories = null; }
            if (telemetry.pace != null && telemetry.pace.Count == 0) {telemetry.pace = null; }
            if (telemetry.location != null && telemetry.location.Count == 0) { telemetry.location = null; }
            if (telemetry.elevation != null && telemetry.elevation.Count == 0) { telemetry.elevation = null; }
            if (telemetry.stepCount != null && telemetry.stepCount.Count == 0) { telemetry.stepCount = null; }
        }
        private void EnsureManualActivity(FitnessActivity fa, bool addcaloriestocollection, bool adddistancetocollection,
            Dictionary<DateTimeOffset, List<double>> calories,
            Dictionary<DateTimeOffset, List<double>> distances,
            Dictionary<DateTimeOffset, List<double>> paces
            )
        {
            // Totals are keyed at the end time StartDate plus TotalSeconds.
            if (!addcaloriestocollection) { var a = new List<double>(); a.Add(fa.TotalCalories); calories.Add(fa.StartDate.AddSeconds(fa.TotalSeconds), a); }
            if (!adddistancetocollection)
            {
                var a = new List<double>(); a.Add(fa.TotalDistance); distances.Add(fa.StartDate.AddSeconds(fa.TotalSeconds), a);

                if (fa.TotalDistance > 0)
                {
                    // Whole-activity pace is keyed at the start time; 1800 s over 5000 gives (1800
                    // / 5000) * 1000 / 60 = 6.0, and zero distance adds no pace, which avoids
                    // dividing by zero.
                    var p = new List<double>(); p.Add(((fa.TotalSeconds / fa.TotalDistance) * 1000.0) / 60.0);
                    paces.Add(fa.StartDate, p);
                }
            }
        }
        /// <summary>
        /// Only 0 and 3 have their own ids; every other value maps to 9900.
        /// </summary>
        private short GetSensoriaActivityTypeId(short prinovoFitnessActivityTypeId)
        {
            switch (prinovoFitnessActivityTypeId)
            {
                case 0: return 100;
                case 3: return 200;
                default: return 9900;
            }
        }
        /// <summary>
        /// Only 1 maps to an id; null and every other value give null.
        /// </summary>
        private short? GetSensoriaEquipmentTypeId(short? prinovoFitnessActivityEquipmentId)
        {
            if (prinovoFitnessActivityEquipmentId != null)
            {
                switch (prinovoFitnessActivityEquipmentId)
                {
                    case 1: return 1;
                    default: return null;
                }
            }
            return null;
        }
        /// <summary>
        /// Linear scan over the segments, with both bounds inclusive.
        /// </summary>
        private bool IsHRMIntoAnySegments(IEnumerable<Segment> segments, DateTimeOffset currentpoint)
        {
            foreach (var i in segments)
            {
                if (i.Start <= currentpoint && i.End >= currentpoint)
                {
                    return true;
                }
            }
            return false;
        }

    }
}
