/*
 * Bootstraps the MvvmCross Android host for the shared Runner app. It initializes Xamarin.Forms
 * and its image and animation renderers, then creates the common App. It widens the set of
 * assemblies searched for view types, so that layouts can use Material, AndroidX and MvvmCross
 * widgets, and hands that same set to the default presenter. Logging goes to the console. Platform
 * services are registered in the IoC container under the shared interfaces that the common view
 * models resolve.
 */
using System.Collections.Generic;
using System.Reflection;
using BravoLia.Commons.Abstractions;
using BravoLia.Runner.Android.Specific;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.ViewModels;
using FFImageLoading.Forms.Platform;
using Lottie.Forms.Droid;
using Google.Android.Material.FloatingActionButton;
using Google.Android.Material.Navigation;
using AndroidX.AppCompat.Widget;
using AndroidX.DrawerLayout.Widget;
using AndroidX.ViewPager.Widget;
using AndroidX.RecyclerView.Widget;
using MvvmCross;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.ViewModels;
using Syncfusion.Licensing;

namespace BravoLia.Runner.Android
{
    public class Setup : MvxAndroidSetup
    {
        protected override IMvxApplication CreateApp()
        {
            // Registering the license here, before the App and any Syncfusion control are created,
            // makes it apply to every later use.
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
            // Forms must be initialized before the renderer Init calls below and before the App
            // builds any Forms-backed view.
            Xamarin.Forms.Forms.Init(ApplicationContext, null);
            CachedImageRenderer.Init(true);
            AnimationViewRenderer.Init();
            return new BravoLia.Runner.Commons.ViewModels.App();
        }

        protected override IEnumerable<Assembly> AndroidViewAssemblies
        {
            get
            {
                // The list starts from the base assemblies so the defaults stay resolvable. The
                // added ones let layout inflation find these widget types by name.
                var list = new List<Assembly>(base.AndroidViewAssemblies);
                list.Add(typeof(NavigationView).Assembly);
                list.Add(typeof(FloatingActionButton).Assembly);
                list.Add(typeof(Toolbar).Assembly);
                list.Add(typeof(DrawerLayout).Assembly);
                list.Add(typeof(ViewPager).Assembly);
                list.Add(typeof(MvxRecyclerView).Assembly);
                return list;
            }
        }

        public override MvxLogProviderType GetDefaultLogProviderType()
        {
            return MvxLogProviderType.Console;
        }

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            // Each read of AndroidViewAssemblies builds a fresh list. The presenter keeps the one
            // it receives here.
            IMvxAndroidViewPresenter mvxAndroidViewPresenter = new MvxAndroidViewPresenter(AndroidViewAssemblies);

            return mvxAndroidViewPresenter;
        }
        protected override void InitializeSingletonCache()
        {
            // The base call runs first so the framework's own singletons exist before the app's
            // services are added.
            base.InitializeSingletonCache();

            // Each factory runs on first resolve and that instance is then reused. Registering the
            // same interface again would replace the earlier entry.
            Mvx.IoCProvider.RegisterSingleton<IDeviceInformation>(() => new DeviceInformation());
            Mvx.IoCProvider.RegisterSingleton<ISQLitePlatformSpecific>(() => new Specific.SQLite());
            Mvx.IoCProvider.RegisterSingleton<IWebAuthenticationBroker>(() => new WebAuthenticationBroker());
            Mvx.IoCProvider.RegisterSingleton<IUserInteraction>(() => new UserInteraction());
            Mvx.IoCProvider.RegisterSingleton<ICryptographySecurity>(() => new CryptographySecurity());
            Mvx.IoCProvider.RegisterSingleton<IMarketplace>(() => new PlayStoreMarketplace());
            Mvx.IoCProvider.RegisterSingleton<ITelemetry>(() => new Telemetry());
            Mvx.IoCProvider.RegisterSingleton<IGps>(() => new Gps());
            Mvx.IoCProvider.RegisterSingleton<IWakelockManager>(() => new WakeLockManager());
            Mvx.IoCProvider.RegisterSingleton<IDeviceVibrate>(() => new DeviceVibrate());
            Mvx.IoCProvider.RegisterSingleton<IStepSensorEnumerator>(() => new StepSensorAndroidEnumerator());
            Mvx.IoCProvider.RegisterSingleton<IText2Speech>(() => new Text2Speech());
            Mvx.IoCProvider.RegisterSingleton<IBLEEnumerator>(() => new BLEEnumeratorAndroid2());
            Mvx.IoCProvider.RegisterSingleton<ILaunchExternalApp>(() => new AndroidLaunchExternalApp());
            Mvx.IoCProvider.RegisterSingleton<IBackgroundService>(() => new AndroidBackgroundService());
            Mvx.IoCProvider.RegisterSingleton<IMusicPlayer>(() => new AndroidMusicPlayer());
            Mvx.IoCProvider.RegisterSingleton<IStoreManager>(() => new StoreManager());
            Mvx.IoCProvider.RegisterSingleton<IFacebookManager>(() => new FacebookManager());
            Mvx.IoCProvider.RegisterSingleton<INotificationManagement>(() => new NotificationManagement());
            Mvx.IoCProvider.RegisterSingleton<IBatteryManager>(()=>new BatteryManager());
            // The media manager is the last service registered. Like the others, it is built on
            // first resolve, not during setup.
            Mvx.IoCProvider.RegisterSingleton<IMediaManager>(() => new MediaManager());
        }
    }
}
