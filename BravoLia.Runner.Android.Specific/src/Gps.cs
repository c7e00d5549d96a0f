/*
 * Tracks the device position by polling last-known Android locations, and keeps a short history
 * used for distance, time and altitude readings. Start obtains the LocationManager, requests
 * updates from the best fine-accuracy provider, and registers a barometer listener whose latest
 * pressure replaces the GPS altitude. Stop removes both. UpdatePosition appends accepted fixes to
 * a cache of at most ten entries. GetLastPosition, GetLastDistance, GetLastTimeinterval and
 * GetLastAltitude read that cache under one lock. GetCurrentGPSPosition keeps a separate
 * one-second snapshot that lives outside the cache and the lock.
 */
using Android.Locations;
using BravoLia.Runner.Commons.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross;
using MvvmCross.Platforms.Android;
using Android.Content;
using Android.Content.PM;
using AndroidX.Core.Content;
using Android;
using AndroidX.Core.App;
using Android.Hardware;
using Android.OS;
using Android.Runtime;
using BravoLia.Runner.Commons.Models.Utilities;
using Java.Lang;

namespace BravoLia.Runner.Android.Specific
{
    /// <summary>
    /// Derives from Java.Lang.Object so that Android can call it through the location and sensor
    /// listener interfaces.
    /// </summary>
    public class Gps : Java.Lang.Object, IGps, ILocationListener, ISensorEventListener
    {
        private LocationManager _locationManager;
        /// <summary>
        /// Latest barometer reading in hPa, set by OnSensorChanged. It is null until the first
        /// sensor event arrives after Start.
        /// </summary>
        private float? _lastPressureMeasure;

        /// <summary>
        /// Converts pressure to altitude against the standard sea-level pressure of 1013.25 hPa. A
        /// reading of 1013.25 gives about 0 m, and lower pressure gives a higher altitude.
        /// </summary>
        private float? _lastAltitudePressure => _lastPressureMeasure.HasValue ? SensorManager.GetAltitude(SensorManager.PressureStandardAtmosphere, _lastPressureMeasure.Value) : (float?)null;

        public List<GpsPosition> GpsLocations { get => _gpsLocations; }

        #region Cache
        /// <summary>
        /// Upper bound on cached fixes; UpdatePosition drops the oldest entries beyond ten.
        /// </summary>
        private readonly int CACHE_SIZE = 10;
        /// <summary>
        /// Number of cached fixes needed before GetLastPosition and UpdatePosition report a usable
        /// position.
        /// </summary>
        private readonly int CACHE_MIN_SIZE = 3;
        private readonly object _gpsLock = new System.Object();
        /// <summary>
        /// The methods of this class take _gpsLock before touching this list, but this public field
        /// and the GpsLocations property hand the same list out without the lock.
        /// </summary>
        public List<GpsPosition> _gpsLocations = new List<GpsPosition>();
        #endregion
        #region Current Position

        /// <summary>
        /// Snapshot that GetCurrentGPSPosition returns for up to one second after it was taken.
        /// </summary>
        GpsPosition currentPosition;
        /// <summary>
        /// Starts at construction time, so a call within one second of creating the object returns
        /// the still-null snapshot.
        /// </summary>
        private DateTime CurrentPositionTimeStamp = DateTime.Now;

        #endregion

        public Gps()
        {
        }



        #region IGps Implementation

        public GpsPosition GetLastPosition()
        {
            GpsPosition ret;
            lock(_gpsLock){
                // With fewer than three cached fixes this returns null, even when one or two fixes
                // are present.
                ret = _gpsLocations.Count() >= CACHE_MIN_SIZE ?  _gpsLocations.LastOrDefault() : null;        
            }
            return ret;       
        }

        public double GetLastTimeinterval()
        {
            lock(_gpsLock){
                double deltaT = 0;
                if (_gpsLocations != null && _gpsLocations.Count > 0)
                {
                    DateTimeOffset lastLogTime = _gpsLocations[_gpsLocations.Count - 1].Time;
                    // Rebuilds the current local clock fields with a zero offset and whole
                    // seconds, the same way UpdatePosition stamps fixes, so both sides compare
                    // alike. For example, a fix stamped 10:00:05 and read at 10:00:08.7 gives 3
                    // seconds. An empty cache gives 0.
                    DateTimeOffset currentTime = new DateTimeOffset(DateTimeOffset.Now.Year, DateTimeOffset.Now.Month, DateTimeOffset.Now.Day, DateTimeOffset.Now.Hour, DateTimeOffset.Now.Minute, DateTimeOffset.Now.Second, 0, TimeSpan.Zero);
                    deltaT = (currentTime - lastLogTime).TotalSeconds;
                }
                return deltaT;        
            }

        }

        public double GetLastDistance()
        {
            lock(_gpsLock){
                double dist = 0;
                // Needs at least two fixes, and measures the distance between the last two in
                // whatever unit DistanceFrom returns.
                if (_gpsLocations.Count>1)
                {
                    var currentLoc = _gpsLocations[_gpsLocations.Count-1];
                    var prevLoc = _gpsLocations[_gpsLocations.Count-2];
                    dist = currentLoc.DistanceFrom(prevLoc); 
                }
                return dist;         
            }

        }

        /// <summary>
        /// Refresh the position each 1 second
        /// </summary>
        /// <returns></returns>
        public GpsPosition GetCurrentGPSPosition()
        {

            // The manager is null before Start and after Stop, since only those two methods set
            // it.
            if (_locationManager == null)
            {
                return null;
            }

            // Within one second of the last successful read, the previous snapshot is returned
            // without querying any provider.
            if ((DateTime.Now - CurrentPositionTimeStamp).TotalSeconds > 1.0)
            {
                global::Android.Locations.Location bestLocation = null;
                foreach (string provider in _locationManager.GetProviders(true))
                {
                    global::Android.Locations.Location lastLoc = _locationManager.GetLastKnownLocation(provider);
                    // Only fixes whose provider is "gps" are considered here. UpdatePosition, by
                    // contrast, ranks fixes from every enabled provider.
                    if (lastLoc == null || lastLoc.Provider != "gps")
                    {
                        continue;
                    }

                    // The first candidate is taken even without an accuracy value. A later one
                    // replaces it only if it reports accuracy and has a smaller radius.
                    if (bestLocation == null || (lastLoc.HasAccuracy && lastLoc.Accuracy < bestLocation.Accuracy))
                    {
                        bestLocation = lastLoc;
                    }
                }

                if (bestLocation != null && bestLocation.Provider=="gps")
                {
                    GpsPosition pos = new GpsPosition();
                    // The time is the local clock in whole seconds, labelled with a zero offset,
                    // not the fix's own timestamp.
                    pos.Time = new DateTimeOffset(DateTimeOffset.Now.Year, DateTimeOffset.Now.Month, DateTimeOffset.Now.Day, DateTimeOffset.Now.Hour, DateTimeOffset.Now.Minute, DateTimeOffset.Now.Second, 0, TimeSpan.Zero);
                    pos.Accuracy = bestLocation.Accuracy;
                    pos.Altitude = bestLocation.Altitude;
                    pos.Bearing = bestLocation.Bearing;
                    pos.HasAccuracy = bestLocation.HasAccuracy;
                    pos.HasAltitude = bestLocation.HasAltitude;
                    pos.HasBearing = bestLocation.HasBearing;
                    pos.HasSpeed = bestLocation.HasSpeed;
                    pos.Latitude = bestLocation.Latitude;
                    pos.Longitude = bestLocation.Longitude;
                    pos.Speed = bestLocation.Speed;
                    currentPosition = pos;
                    // The timestamp moves only on success. When no gps fix exists, null is
                    // returned and the next call queries the providers again.
                    CurrentPositionTimeStamp = DateTime.Now;
                    return currentPosition;                    
                }
                return null;
            }
            else
            {
                return currentPosition;
            }

        }


        /// <summary>
        /// Updating Position using locationManager
        /// returns true if at least CACHE_MIN_SIZE values are available
        /// </summary>
        /// <returns></returns>
        public bool UpdatePosition()
        {
            lock(_gpsLock){
                bool cacheFilled = false;
                global::Android.Locations.Location bestLocation = null;
                // Uses _locationManager directly, so Start must have run first.
                foreach (string provider in _locationManager.GetProviders(true))
                {
                    global::Android.Locations.Location lastLoc = _locationManager.GetLastKnownLocation(provider);
                    if (lastLoc != null)
                    {
                        // Picks the most accurate last-known fix across all enabled providers, of
                        // any kind.
                        if (bestLocation == null || (lastLoc.HasAccuracy && lastLoc.Accuracy < bestLocation.Accuracy))
                        {
                            bestLocation = lastLoc;
                        }
                    }
                }

                // The winning fix must itself come from "gps" and have an accuracy radius strictly
                // between 0 and 30 m. If a more accurate fix comes from another provider, nothing
                // is added this round.
                if (bestLocation != null && bestLocation.Accuracy < 30 && bestLocation.Accuracy > 0 && bestLocation.Provider == "gps")
                {
                    GpsPosition pos = new GpsPosition();
                    pos.Time = new DateTimeOffset(DateTimeOffset.Now.Year, DateTimeOffset.Now.Month,
                        DateTimeOffset.Now.Day, DateTimeOffset.Now.Hour, DateTimeOffset.Now.Minute, DateTimeOffset.Now.Second, 0, TimeSpan.Zero);                          
                    pos.Accuracy = bestLocation.Accuracy;
                    pos.Altitude = bestLocation.Altitude;
                    pos.Bearing = bestLocation.Bearing;
                    pos.HasAccuracy = bestLocation.HasAccuracy;
                    pos.HasAltitude = bestLocation.HasAltitude;
                    pos.HasBearing = bestLocation.HasBearing;
                    pos.HasSpeed = bestLocation.HasSpeed;
                    pos.Latitude = bestLocation.Latitude;
                    pos.Longitude = bestLocation.Longitude;
                    pos.Speed = bestLocation.Speed;
                    // A barometer reading, when one is present, replaces the GPS altitude.
                    if(_lastAltitudePressure.HasValue){
                        pos.Altitude=_lastAltitudePressure.Value;
                        pos.HasAltitude=true;
                    }

                    var lastPos = _gpsLocations.LastOrDefault();
                    // A fix is added only if it lies more than 2 (as DistanceFrom measures) from
                    // the last one, so a standing device does not fill the cache with
                    // near-duplicates. When a fix is skipped, cacheFilled stays false.
                    if (lastPos == null || lastPos.DistanceFrom(pos) > 2)
                    {//avoid cache when GPS is not properly moving
                        _gpsLocations.Add(pos);
                        // With CACHE_MIN_SIZE at 3, the third accepted fix is the first one to
                        // make this return true.
                        cacheFilled = _gpsLocations.Count() >= CACHE_MIN_SIZE;

                        //Remove oldest positions
                        while (_gpsLocations.Count() > CACHE_SIZE)
                        {
                            // Keeps the ten newest fixes; an eleventh addition removes index 0.
                            _gpsLocations.RemoveAt(0);
                        }
                    }

                }
                return cacheFilled;        
            }
        }
        public void ClearCache()
        {
            lock (_gpsLock){
                _gpsLocations.Clear();
            }

        }

        public double? GetLastAltitude()
        {
            lock (_gpsLock)
            {
                // Averages the altitudes of the four newest fixes, for example 100, 102, 101 and
                // 105 give 102. It returns null if there are fewer than four fixes or any of them
                // is null.
                int? validCells = _gpsLocations?.Count();
                if (validCells.HasValue && validCells.Value >= 4)
                {
                    double avg6sLastAltitude = 0.0;
                    for (int i = 0; i < 4; i++)//AVERAGE LAST LAST 4 SAMPLES
                    {
                        if (_gpsLocations[validCells.Value - 1 - i] == null)
                        {
                            return null;
                        }
                        avg6sLastAltitude += _gpsLocations[validCells.Value - 1 - i].Altitude;
                    }
                    avg6sLastAltitude /= 4;
                    return avg6sLastAltitude;
                }
                else
                {
                    return null;
                }
            }
        }

        public bool Start()
        {
            //Determine the Best Provider first
            var mvxCurrentTopActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
            // Needs a top activity from MvvmCross to reach the system services.
            var activity = mvxCurrentTopActivity.Activity;

            // Takes a fine best provider; with none enabled no updates are requested, yet the
            // method still returns true.
            _locationManager = activity.GetSystemService(Context.LocationService) as LocationManager;
            var locationCriteria = new Criteria();
            locationCriteria.Accuracy = Accuracy.Fine;
            locationCriteria.PowerRequirement = Power.NoRequirement;
            // Asks for the best enabled provider with fine accuracy and no power limit. The result
            // may be null or empty when no provider is enabled.
            var locationProvider = _locationManager.GetBestProvider(locationCriteria, true);

            if (!string.IsNullOrEmpty(locationProvider))
            {
                // Requests updates at most every 1000 ms and every 1 m of movement.
                // OnLocationChanged ignores these updates, and positions are instead read back by
                // polling GetLastKnownLocation.
                _locationManager.RequestLocationUpdates(locationProvider, 1000, 1, this);      //LOCATIONDELAY = 1;MINLOCATIONDISTANCE=1    
            }

            // Clears any old pressure, so altitude comes from GPS until the barometer reports
            // again.
            _lastPressureMeasure = null;
            SensorManager sensorService = (SensorManager)activity.GetSystemService(Context.SensorService);
            Sensor pressureSensor = sensorService.GetDefaultSensor(SensorType.Pressure);
            if (pressureSensor != null)
            {
                // Without a pressure sensor no listener is registered, and _lastAltitudePressure
                // stays null.
                sensorService.RegisterListener(this, pressureSensor, SensorDelay.Normal);
                PrinovoLogger<Gps>.Trace("GPS - Pressure Listener registered succssfully");
            }

            return true;
        }

        public bool Stop()
        {
            try
            {
                _locationManager?.RemoveUpdates(this);
                // Nulling the manager makes GetCurrentGPSPosition return null until Start runs
                // again. The fix cache is not cleared here.
                _locationManager = null;

                var mvxCurrentTopActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
                if (mvxCurrentTopActivity != null)
                {
                    SensorManager sensorService = (SensorManager)mvxCurrentTopActivity.Activity?.GetSystemService(Context.SensorService);
                    Sensor pressureSensor = sensorService?.GetDefaultSensor(SensorType.Pressure);
                    if(pressureSensor!=null && sensorService!=null){
                        sensorService.UnregisterListener(this, pressureSensor);
                        PrinovoLogger<Gps>.Trace("GPS - Pressure Listener unregistered succssfully");
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any failure is only logged, and the method returns true regardless.
                PrinovoLogger<Gps>.Trace(e.Message);
            }
            return true;
        }

        public bool IsGpsSupported()
        {
            var activity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>()?.Activity;
            var context = activity?.ApplicationContext;

            string[] permissions;
            // Checks granted runtime permissions rather than hardware: fine location, plus
            // background location from API 29. The result is true only when every listed
            // permission is granted.
            if ((int)Build.VERSION.SdkInt >= 29)
            {
                permissions = new string[] { global::Android.Manifest.Permission.AccessFineLocation, global::Android.Manifest.Permission.AccessBackgroundLocation };
            }
            else
            {
                permissions = new string[] { global::Android.Manifest.Permission.AccessFineLocation };
            }
            bool ret = true;
            foreach (var perm in permissions)
            {
                if (ContextCompat.CheckSelfPermission(context, perm) != Permission.Granted)
                {
                    ret = false;
                    break;
                }

            }
            return ret;
        }

        public void AcquireGpsConsent()
        {
            var activity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
            string[] permissions;
            if ((int)Build.VERSION.SdkInt >= 30)
            {
                // From API 30, background location must be asked for on its own, after fine location is granted.
                permissions = ContextCompat.CheckSelfPermission(activity.Activity, global::Android.Manifest.Permission.AccessFineLocation) == Permission.Granted
                    ? new string[] { global::Android.Manifest.Permission.AccessBackgroundLocation }
                    : new string[] { global::Android.Manifest.Permission.AccessFineLocation };
            }
            else if ((int)Build.VERSION.SdkInt >= 29)
            {
                permissions = new string[] { global::Android.Manifest.Permission.AccessFineLocation, global::Android.Manifest.Permission.AccessBackgroundLocation };
            }
            else
            {
                permissions = new string[] { global::Android.Manifest.Permission.AccessFineLocation };
            }
            // Request code 1 comes back to the activity's permission result callback.
            ActivityCompat.RequestPermissions(activity.Activity,
                        permissions, 1);
        }

        public bool IsBarometerSupported()
        {
            try
            {
                // Any exception, including one from a missing top activity, counts as no
                // barometer.
                var activity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>()?.Activity;
                SensorManager sensorService = (SensorManager)activity.GetSystemService(Context.SensorService);
                Sensor pressureSensor = sensorService.GetDefaultSensor(SensorType.Pressure);
                return pressureSensor!=null;
            }
            catch(System.Exception)
            {
                return false;
            }
        }

        #endregion

        #region ILocationListener Implementation

        /// <summary>
        /// Empty; the cache is filled by UpdatePosition polling instead of by this callback.
        /// </summary>
        public void OnLocationChanged(global::Android.Locations.Location location)
        {
        }

        public void OnProviderDisabled(string provider)
        {
        }

        public void OnProviderEnabled(string provider)
        {
        }

        public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
        {
        }

        #endregion

        #region ISensorEventListener Implementation
        public void OnAccuracyChanged(Sensor sensor, [GeneratedEnum] SensorStatus accuracy)
        {
        }

        public void OnSensorChanged(SensorEvent e)
        {
            if (e != null && e.Values != null)
            {
                var values = e.Values;
                if (values.Count() > 0)
                {
                    // For the pressure sensor, the first value is the atmospheric pressure in hPa.
                    _lastPressureMeasure = values[0];
                }
            }
        }
        #endregion
    }
}
