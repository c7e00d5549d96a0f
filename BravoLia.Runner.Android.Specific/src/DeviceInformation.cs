/*
 * Reports platform facts about the device and the running app, and opens system settings pages.
 * The constructor reads the app's version name once, through the current top activity. It splits
 * that name into the major and build parts that the version properties return. Other members query
 * Android's Build, Locale, PowerManager and settings intents each time they are called.
 */
using BravoLia.Runner.Commons.Abstractions;
using Java.Lang;
using MvvmCross.Platforms.Android;
using Android.Net;
using Android.Content;
using Java.Util;
using MvvmCross;
using Android.Graphics;
using Java.IO;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.App;
using Android.Views;

namespace BravoLia.Runner.Android.Specific
{
    public class DeviceInformation : Java.Lang.Object, IDeviceInformation
    {
        private const string PACKAGE_NAME = "com.bravolia.runner";
        private readonly string _currentBuild;
        private readonly string _currentMajorVersion;

        public DeviceInformation()
        {
            var mvxCurrentTopActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
            var activity = mvxCurrentTopActivity?.Activity;
            // With no top activity both version fields stay null, and CurrentApplicationVersion
            // then yields just ".".
            if (activity != null)
            {
                var context = activity.ApplicationContext;
                string[] versions = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName.Split('.');
                _currentMajorVersion = versions[0]+"."+versions[1]+"."+versions[2];
                _currentBuild = versions[3];

            }
        }

        #region IDeviceInformation Implementation

        public string DevicePlatform 
        {
            get { return "Android"; }
        }

        public string DeviceManufacturer
        {
            get { return Build.Manufacturer; }
        }

        public int AndroidMajorVersion 
        {
            get {
                // Maps SDK levels to major release numbers. Any level not listed falls through to
                // 9, whether it is older than KitKat or newer than Oreo MR1, so API 29 also
                // reports 9.
                switch (Build.VERSION.SdkInt)
                {
                    case BuildVersionCodes.Kitkat:
                    case BuildVersionCodes.KitkatWatch:
                        return 4;
                    case BuildVersionCodes.Lollipop:
                    case BuildVersionCodes.LollipopMr1:
                        return 5;
                    case BuildVersionCodes.M:
                        return 6;
                    case BuildVersionCodes.N:
                    case BuildVersionCodes.NMr1:
                        return 7;
                    case BuildVersionCodes.O:
                    case BuildVersionCodes.OMr1:
                        return 8;
                    default:
                        return 9;
                }
            
            }
        }

        public string DeviceLanguage 
        {
            get { return Locale.Default.Language; }
        }

        public string ImageRepositoryBasePath 
        {
            get { return "Image"; }
        }

        public string CurrentApplicationVersion 
        {
            get { return _currentMajorVersion+"."+_currentBuild;}
        }

        public string CurrentMajorVersion 
        {
            get { return _currentMajorVersion;}
        }

        public string CurrentBuildVersion 
        {
            get { return _currentBuild;}
        }

        /// <summary>
        /// Empty on this platform, as are DisplayRequestRequestActive and
        /// DisplayRequestRequestRelease, so these calls have no effect.
        /// </summary>
        public void RedirectToOfflineMapsSettings()
        {
        }
        public void RedirectToAccessLocationSettings()
        {
            var mvxCurrentTopActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
            // Opens the general settings screen, not a location-specific page, using request code
            // 0.
            mvxCurrentTopActivity.Activity.StartActivityForResult(new Intent(global::Android.Provider.Settings.ActionSettings),0);
        }
        public void DisplayRequestRequestActive()
        {
        }
        public void DisplayRequestRequestRelease()
        {
        }
        public void DisableBatteryOptimization()
        {
            var mvxCurrentTopActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
            var activity = mvxCurrentTopActivity.Activity;
            Intent intent = new Intent();
            // Opens the system list of battery optimization settings, where the user has to exempt
            // the app by hand.
            intent.SetAction(global::Android.Provider.Settings.ActionIgnoreBatteryOptimizationSettings);
            activity.StartActivity(intent);
        }
        public bool IsBatteryOptimizationDisabled()
        {
            var pm = (PowerManager)global::Android.App.Application.Context.GetSystemService(Context.PowerService);
            // Checks the fixed PACKAGE_NAME rather than the running context's package name.
            return pm.IsIgnoringBatteryOptimizations(PACKAGE_NAME);
        }
        #endregion
    }
}
