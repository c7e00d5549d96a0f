// Stand-in for Mono.Android's Android.Locations: the location manager keeps the fixes fed through Android.Host.Device.
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Runtime;

namespace Android.Locations
{
    public enum Accuracy
    {
        Fine = 1,
        Coarse = 2,
    }

    public enum Power
    {
        NoRequirement = 0,
    }

    public enum Availability
    {
        OutOfService = 0,
        TemporarilyUnavailable = 1,
        Available = 2,
    }

    public interface ILocationListener : IJavaObject
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    public class Criteria : Java.Lang.Object
    {
        public Accuracy Accuracy { get; set; }
        public Power PowerRequirement { get; set; }
    }

    public class Location : Java.Lang.Object
    {
        float accuracy, bearing, speed;
        double altitude;

        public Location(string provider) { Provider = provider; }
        public string Provider { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public float Accuracy { get => accuracy; set { accuracy = value; HasAccuracy = true; } }
        public double Altitude { get => altitude; set { altitude = value; HasAltitude = true; } }
        public float Bearing { get => bearing; set { bearing = value; HasBearing = true; } }
        public float Speed { get => speed; set { speed = value; HasSpeed = true; } }
        public bool HasAccuracy { get; private set; }
        public bool HasAltitude { get; private set; }
        public bool HasBearing { get; private set; }
        public bool HasSpeed { get; private set; }
    }

    public class LocationManager : Java.Lang.Object
    {
        readonly Dictionary<string, Location> lastKnown = new Dictionary<string, Location>();
        readonly List<KeyValuePair<string, ILocationListener>> listeners = new List<KeyValuePair<string, ILocationListener>>();

        internal LocationManager() { }

        public IList<string> GetProviders(bool enabledOnly)
        {
            lock (listeners)
                return enabledOnly ? Host.Device.EnabledProviders.ToList() : Host.Device.EnabledProviders.Union(lastKnown.Keys).ToList();
        }

        // Any provider meets these criteria here; "gps" is preferred, otherwise the first one.
        public string GetBestProvider(Criteria criteria, bool enabledOnly)
        {
            IList<string> providers = GetProviders(enabledOnly);
            return providers.Contains("gps") ? "gps" : providers.FirstOrDefault();
        }

        public Location GetLastKnownLocation(string provider)
        {
            lock (listeners)
                return lastKnown.TryGetValue(provider, out Location location) ? location : null;
        }

        /// <summary>
        /// Time, distance and permissions are not checked here: Android throttles updates by
        /// minTime and minDistance and throws a SecurityException without a location permission.
        /// </summary>
        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
        {
            lock (listeners)
                listeners.Add(new KeyValuePair<string, ILocationListener>(provider, listener));
        }

        public void RemoveUpdates(ILocationListener listener)
        {
            lock (listeners)
                listeners.RemoveAll(l => l.Value == listener);
        }

        internal void Deliver(Location location)
        {
            List<ILocationListener> receivers;
            lock (listeners)
            {
                lastKnown[location.Provider] = location;
                receivers = listeners.Where(l => l.Key == location.Provider).Select(l => l.Value).ToList();
            }
            // Listeners are called on the feeding thread here, while Android calls them on the
            // looper of the thread that registered them.
            foreach (ILocationListener listener in receivers)
                listener.OnLocationChanged(location);
        }
    }
}
