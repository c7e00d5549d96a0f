/*
 * Key strings for recording fields in the Smashrun models namespace, such as duration, distance,
 * latitude, heartRate and cadence. Each value is camelCase text, and the GPSACCURANCY constant
 * holds "gpsAccuracy".
 */
namespace BravoLia.Commons.ExternalProviders.Smashrun.Models
{
    public static class RecordingKeys
    {
        public const string DURATION = "duration";
        public const string DISTANCE = "distance";
        public const string LATITUDE = "latitude";
        public const string LONGITUDE = "longitude";
        public const string ELEVATION = "elevation";
        public const string CLOCK = "clock";
        public const string HEARTRATE = "heartRate";
        public const string CADENCE = "cadence";
        public const string TEMPERATURE = "temperature";
        public const string GPSACCURANCY = "gpsAccuracy";
        public const string SATELLITES = "satellites";
    }
}
