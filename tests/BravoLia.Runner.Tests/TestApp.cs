using System;
using System.IO;
using System.Runtime.CompilerServices;
using BravoLia.Cloud.Server;
using MvvmCross;
using MvvmCross.Platforms.Android;
using Xunit;

// The tests share process-wide state (Mvx.IoCProvider, the singletons of 007), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BravoLia.Runner.Tests
{
    /// <summary>
    /// One process-wide start for the tests: the app launched as the host example launches it, so its services are
    /// the ones 003's Setup registers (004's, on the Android stand-in; the device is fed and observed through
    /// Android.Host.Device). HOME points at a fresh temporary folder, so PortableStorage and the database (in its
    /// Documents folder) stay there.
    /// The server stand-in runs on a free loopback port for the whole run, and every base address variable
    /// points at it before a URL class is first read, so no test reaches another host.
    /// It starts when the test assembly loads, before any test touches a type list or a singleton; Start is
    /// idempotent.
    /// </summary>
    public static class TestApp
    {
        private static readonly object Gate = new object();
        private static bool _started;

        public static string Home { get; private set; }
        public static RunningCloudServer Cloud { get; private set; }

        /// <summary>The activity in front of the app that Start launched as the host example does.</summary>
        public static IMvxAndroidCurrentTopActivity Launched { get; private set; }

        [ModuleInitializer]
        internal static void StartWithTheAssembly()
        {
            Start();
        }

        public static void Start()
        {
            lock (Gate)
            {
                if (_started)
                {
                    return;
                }
                Home = Path.Combine(Path.GetTempPath(), "bravolia-tests-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Path.Combine(Home, "Documents"));
                Environment.SetEnvironmentVariable("HOME", Home);
                AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete(Home, true);

                Cloud = CloudServer.Start(0);
                AppDomain.CurrentDomain.ProcessExit += (sender, e) => Cloud.Dispose();
                foreach (var variable in new[] { "BRAVOLIA_CLOUD_URL", "BRAVOLIA_RUNKEEPER_URL", "BRAVOLIA_SMASHRUN_URL", "BRAVOLIA_SENSORIA_URL", "BRAVOLIA_STRAVA_URL", "BRAVOLIA_TWITTER_URL", "BRAVOLIA_FACEBOOK_URL" })
                {
                    Environment.SetEnvironmentVariable(variable, Cloud.BaseUrl + "/");
                }

                // The app as the host example launches it: Setup registers 004's services, the presenter shows the home page.
                BravoLia.Runner.Android.Host.Program.Launch();
                BravoLia.Runner.Android.Host.Program.Screen().GetAwaiter().GetResult();
                Launched = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
                // A new install shows the introduction over the home page once; it is accepted, as a user does.
                ((BravoLia.Runner.Android.Activities.OnBoardingActivity)Launched.Activity).ViewModel.NextCommand.Execute();
                _started = true;
            }
        }
    }
}
