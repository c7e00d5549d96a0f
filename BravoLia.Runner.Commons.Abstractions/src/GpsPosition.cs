using System;

namespace BravoLia.Runner.Commons.Abstractions
{
    /// <summary>
    /// Position sample from a platform location source; each Has* flag tells whether the matching
    /// value was supplied, so read it before trusting that value.
    /// </summary>
    public class GpsPosition
    {
        public DateTimeOffset Time
        {
            get;
            set;
        }

        public bool HasSpeed { 
            get;
            set;
        }

        /// <summary>
        /// Meters/sec
        /// </summary>
        public float Speed { get; set; }
        public bool HasAccuracy { get; set; }

        /// <summary>
        /// This is measured in meters.
        /// </summary>
        public double Accuracy { get; set; }

        /// <summary>
        /// The longitude, in degrees.
        /// </summary>
        public double Longitude { get; set; }

        /// <summary>
        /// The latitude, in degrees.
        /// </summary>
        public double Latitude { get; set; }

        /// <summary>
        /// Whether the location has altitude information.
        /// </summary>
        public bool HasAltitude { get; set; }
        public double Altitude { get; set; }

        /// <summary>
        /// Whether the location has bearing information.
        /// </summary>
        public bool HasBearing { get; set; }

        /// <summary>
        /// Bearing in degrees East of True North, if available.
        /// </summary>
        public float Bearing { get; set; }

        /// <summary>
        /// Returns the distance in meters from the specified location.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public double DistanceFrom(GpsPosition other)
        {
            // Both overloads convert to radians first because calculateDistance works only in
            // radians.
            var lon1 = degreesToRadians(this.Longitude);
            var lat1 = degreesToRadians(this.Latitude);
            var lon2 = degreesToRadians(other.Longitude);
            var lat2 = degreesToRadians(other.Latitude);
            return calculateDistance(lon1, lat1, lon2, lat2);
        }

        /// <summary>
        /// Returns the distance in meters from the specified location.
        /// </summary>
        /// <param name="longitude2"></param>
        /// <param name="latitude2"></param>
        /// <returns></returns>
        public double DistanceFrom(double longitude2, double latitude2)
        {
            var lon1 = degreesToRadians(this.Longitude);
            var lat1 = degreesToRadians(this.Latitude);
            var lon2 = degreesToRadians(longitude2);
            var lat2 = degreesToRadians(latitude2);
            return calculateDistance(lon1, lat1, lon2, lat2);
        }

        /// <summary>
        /// For example 180 degrees gives pi and 90 degrees gives pi/2.
        /// </summary>
        private double degreesToRadians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }

        /// <summary>
        /// Equirectangular approximation: longitude difference is scaled by the cosine of the mean
        /// latitude, then treated as flat. Accurate for the short gaps between consecutive fixes,
        /// less so over long distances or across the 180th meridian, where the longitude difference
        /// is not wrapped.
        /// </summary>
        private double calculateDistance(double lon1, double lat1, double lon2, double lat2)
        {
            // Let's calculate the flat-Earth pythagorean distance in radians.                
            const double radiansToMeters = 6371E3; // Earth's mean radius in meters.
            double dLong = (lon2 - lon1) * Math.Cos((lat1 + lat2) / 2);
            double dLat = (lat2 - lat1);
            // Example: a latitude change of 0.001 degrees is about 1.745e-5 radians, which times
            // 6371000 gives about 111 meters.
            return Math.Sqrt(dLong * dLong + dLat * dLat) * radiansToMeters;
        }
    }

}
