// Stand-in hook (no Android counterpart), UI side of Android.Host.Device: what a host feeds about other apps, and what
// the app asked of the user.
using System.Collections.Generic;

namespace Android.Host
{
    public static partial class Device
    {
        // Fed by the host or test: the packages installed beside the app (PackageManager.GetLaunchIntentForPackage).
        public static HashSet<string> InstalledPackages { get; } = new HashSet<string>();

        // Recorded: the permissions the app asked the user for (Activity.RequestPermissions).
        public static List<string> RequestedPermissions { get; } = new List<string>();
    }
}
