/*
 * Reports whether the screen is interactive and whether the app is exempt from battery
 * optimizations. Both values come from the PowerManager reached through the current top activity's
 * application context. The properties are explicit interface implementations, so they are visible
 * only through IBatteryManager, and any failure, such as having no activity, yields true.
 */
using Android.App;
using Android.Content;
using Android.OS;
using BravoLia.Runner.Commons.Abstractions;
using MvvmCross;
using System;

namespace BravoLia.Runner.Android.Specific
{
    public class BatteryManager : Java.Lang.Object, IBatteryManager
    {
        #region IBatteryManager

        bool IBatteryManager.IsInteractive
        {
            get
            {
                try
                {
                    PowerManager powerManager = (PowerManager)Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>().Activity.ApplicationContext.GetSystemService(global::Android.Content.Context.PowerService);
                    return powerManager.IsInteractive;
                }
                catch
                {
                    // If the state cannot be read, the device is treated as interactive.
                    return true;
                }
            }
        }

        bool IBatteryManager.IsIgnoringBatteryOptimizations
        {
            get
            {
                try
                {
                    global::Android.App.Activity activity = Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>().Activity;
                    PowerManager powerManager = (PowerManager)activity.ApplicationContext.GetSystemService(global::Android.Content.Context.PowerService);
                    bool check = powerManager.IsIgnoringBatteryOptimizations(activity.PackageName);
                    return check;
                }
                catch
                {
                    // On failure the result matches a granted exemption, so callers see the same
                    // answer as when the app is already exempt.
                    return true;
                }
            }
        }
        #endregion
    }
}
