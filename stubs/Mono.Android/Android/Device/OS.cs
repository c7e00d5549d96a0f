// Stand-in for Mono.Android's Android.OS device types (Build, power manager, vibrator, binder); answers come from Android.Host.Device.
using Android.Runtime;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Kitkat = 19,
        KitkatWatch = 20,
        Lollipop = 21,
        LollipopMr1 = 22,
        M = 23,
        N = 24,
        NMr1 = 25,
        O = 26,
        OMr1 = 27,
        Tiramisu = 33,
    }

    public class Build : Java.Lang.Object
    {
        public static string Manufacturer => Host.Device.Manufacturer;

        public class VERSION : Java.Lang.Object
        {
            public static BuildVersionCodes SdkInt => Host.Device.SdkInt;
        }
    }

    public interface IBinder : IJavaObject
    {
    }

    public interface IParcelable : IJavaObject
    {
    }

    public enum WakeLockFlags
    {
        Partial = 1,
    }

    public class PowerManager : Java.Lang.Object
    {
        internal PowerManager() { }

        public bool IsInteractive => Host.Device.Interactive;

        public bool IsIgnoringBatteryOptimizations(string packageName) => Host.Device.IgnoringBatteryOptimizations.Contains(packageName);

        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock(levelAndFlags, tag);

        // Held from each Acquire until its Release, as Android counts them.
        public class WakeLock : Java.Lang.Object
        {
            internal WakeLock(WakeLockFlags flags, string tag) { Flags = flags; Tag = tag; }
            public WakeLockFlags Flags { get; }
            public string Tag { get; }
            public void Acquire() { lock (Host.Device.WakeLocks) Host.Device.WakeLocks.Add(this); }
            /// <summary>
            /// Releasing a lock that is not held changes nothing here, while Android throws a
            /// RuntimeException for an under-locked wake lock.
            /// </summary>
            public void Release() { lock (Host.Device.WakeLocks) Host.Device.WakeLocks.Remove(this); }
        }
    }

    public class Vibrator : Java.Lang.Object
    {
        internal Vibrator() { }

        public void Vibrate(long milliseconds) { lock (Host.Device.Vibrations) Host.Device.Vibrations.Add(milliseconds); }
    }
}
