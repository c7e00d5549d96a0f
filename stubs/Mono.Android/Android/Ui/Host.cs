// Stand-in hook (no Android counterpart), UI side of Android.Host.Device: what a host feeds about other apps, what
// the app asked of the user, and what shows the app's activities.
using System.Collections.Generic;
using Android.App;

namespace Android.Host
{
    public static partial class Device
    {
        // Fed by the host or test: the packages installed beside the app (PackageManager.GetLaunchIntentForPackage).
        public static HashSet<string> InstalledPackages { get; } = new HashSet<string>();

        // Recorded: the permissions the app asked the user for (Activity.RequestPermissions).
        public static List<string> RequestedPermissions { get; } = new List<string>();

        // Set by what shows the app's activities (the view presenter), which Android's part goes through: an activity
        // of the app's own that an explicit intent names is started there, and one that finishes is taken off there.
        public static IActivityHost Activities { get; set; }
    }

    public interface IActivityHost
    {
        void Start(Activity activity);

        void Finish(Activity activity);
    }
}
