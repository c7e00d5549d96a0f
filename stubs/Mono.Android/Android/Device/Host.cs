// Stand-in hook (no Android counterpart): what a host or test feeds the device stand-in, and what the app asked of it.
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Hardware;
using Android.Locations;
using Android.Media;
using Android.OS;

namespace Android.Host
{
    public static partial class Device
    {
        static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();

        // One instance per service name for the process; null for a name this device does not offer.
        public static Java.Lang.Object GetSystemService(string name)
        {
            lock (services)
            {
                if (!services.TryGetValue(name, out Java.Lang.Object service))
                {
                    service = name switch
                    {
                        "location" => new LocationManager(),
                        "sensor" => new SensorManager(),
                        "audio" => new AudioManager(),
                        "vibrator" => new Vibrator(),
                        "power" => new PowerManager(),
                        "notification" => new NotificationManager(),
                        "input_method" => new Android.Views.InputMethods.InputMethodManager(),
                        _ => null,
                    };
                    if (service != null)
                        services[name] = service;
                }
                return service;
            }
        }

        // Fed by the host or test.
        public static string Manufacturer { get; set; } = "Google";
        public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Tiramisu;
        public static List<string> EnabledProviders { get; } = new List<string>();
        public static HashSet<SensorType> Sensors { get; } = new HashSet<SensorType>();
        public static HashSet<string> GrantedPermissions { get; } = new HashSet<string>();
        public static HashSet<string> Features { get; } = new HashSet<string>();
        public static bool Interactive { get; set; } = true;
        public static HashSet<string> IgnoringBatteryOptimizations { get; } = new HashSet<string>();
        // The photo the camera takes (JPEG bytes); none: the user backs out of the camera.
        public static byte[] CameraPhoto { get; set; }

        // A location fix from its provider: the provider's last known location, delivered to the listeners registered for it.
        public static void FeedLocation(Location location) =>
            ((LocationManager)GetSystemService("location")).Deliver(location);

        // A reading of a sensor: delivered to the listeners registered for a sensor of that type.
        public static void FeedSensor(SensorType type, params float[] values) =>
            ((SensorManager)GetSystemService("sensor")).Deliver(type, values);

        // Recorded from the app's requests.
        public static List<string> Spoken { get; } = new List<string>();
        public static List<string> SpeechCalls { get; } = new List<string>();
        public static List<int> Sounds { get; } = new List<int>();
        public static List<long> Vibrations { get; } = new List<long>();
        public static List<PowerManager.WakeLock> WakeLocks { get; } = new List<PowerManager.WakeLock>();
        public static List<KeyValuePair<int, Notification>> Notifications { get; } = new List<KeyValuePair<int, Notification>>();
        public static Dictionary<string, NotificationChannel> Channels { get; } = new Dictionary<string, NotificationChannel>();
        public static List<Intent> StartedServices { get; } = new List<Intent>();
        public static List<Intent> StoppedServices { get; } = new List<Intent>();
        public static List<Intent> StartedActivities { get; } = new List<Intent>();
        public static List<Dialog> Dialogs { get; } = new List<Dialog>();
        public static List<string> Toasts { get; } = new List<string>();
        public static List<AudioFocus> AudioFocusRequests { get; } = new List<AudioFocus>();
        public static List<Android.Graphics.Bitmap> Images { get; } = new List<Android.Graphics.Bitmap>();
    }
}
