using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.App;
using BravoLia.Cloud.Server;
using BravoLia.Commons.Abstractions;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Utilities;
using MvvmCross;
using MvvmCross.Platforms.Android;
using Xunit;

// The tests share process-wide state (Mvx.IoCProvider, the singletons of 007), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BravoLia.Runner.Tests
{
    /// <summary>
    /// One process-wide start for the tests, as the program registers its services (003 Setup, 008 App):
    /// the real 007 LanguageManager, 004's SQLite on the top activity, and small doubles of the device for the other
    /// 006 platform interfaces that 004 implements. HOME points at a fresh temporary folder, so PortableStorage and
    /// the database (in its Documents folder) stay there.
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
        public static TestDevice Device { get; } = new TestDevice();
        public static TestSpeech Speech { get; } = new TestSpeech();
        public static RunningCloudServer Cloud { get; private set; }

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

                RegisterServices();
                _started = true;
            }
        }

        /// <summary>The services as the tests have them; again after a test that ran 003's Setup over them.</summary>
        public static void RegisterServices()
        {
            Mvx.IoCProvider.RegisterSingleton<IDeviceInformation>(Device);
            Mvx.IoCProvider.RegisterSingleton<IMvxAndroidCurrentTopActivity>(new TopActivity());
            Mvx.IoCProvider.RegisterSingleton<ISQLitePlatformSpecific>(() => new BravoLia.Runner.Android.Specific.SQLite());
            Mvx.IoCProvider.RegisterSingleton<ITelemetry>(new TestTelemetry());
            Mvx.IoCProvider.RegisterSingleton<IText2Speech>(Speech);
            Mvx.IoCProvider.RegisterSingleton<ILanguageManager>(new LanguageManager());
            Mvx.IoCProvider.RegisterSingleton<IBackgroundService>(new TestBackgroundService());
        }
    }

    public class TestDevice : IDeviceInformation
    {
        public string DevicePlatform { get; set; } = "Android";
        public string DeviceLanguage { get; set; } = "en";
        public string ImageRepositoryBasePath { get; set; } = "";
        public string CurrentApplicationVersion { get; set; } = "1.0";
        public string CurrentMajorVersion { get; set; } = "1";
        public string CurrentBuildVersion { get; set; } = "1";
        public string DeviceManufacturer { get; set; } = "Test";
        public int AndroidMajorVersion { get; set; } = 10;
        public void RedirectToOfflineMapsSettings() { }
        public void RedirectToAccessLocationSettings() { }
        public void DisplayRequestRequestActive() { }
        public void DisplayRequestRequestRelease() { }
        public void DisableBatteryOptimization() { }
        public bool IsBatteryOptimizationDisabled() { return true; }
    }

    /// <summary>The activity in front, as MvvmCross keeps it for the app's Android services.</summary>
    public class TopActivity : IMvxAndroidCurrentTopActivity
    {
        public Activity Activity { get; } = new Activity();
    }

    public class TestTelemetry : ITelemetry
    {
        public void SetUserId(string userId) { }
        public void SendEvent(string eventName) { }
        public void SendEvent(string eventName, string dimName1, string dimValue1) { }
        public void SendEvent(string eventName, string dimName1, string dimValue1, string dimName2, string dimValue2) { }
        public void SendView(string screenName) { }
        public void SendException(Exception e, IDictionary<string, string> properties, IDictionary<string, string> attachments) { }
    }

    public class TestBackgroundService : IBackgroundService
    {
        public void StartActivity(string ActivityType) { }
        public void UpdateActivityStrings(string message1, string message2) { }
        public void StopActivity() { }
        public void StartSync() { }
        public void UpdateSyncString(string message) { }
        public void StopSync() { }
    }

    /// <summary>Keeps what would be spoken, newest last.</summary>
    public class TestSpeech : IText2Speech
    {
        public List<string> Spoken { get; } = new List<string>();
        public void Initialize() { }
        public void SetLanguage(string language) { }
        public string GetCurrentLanguage() { return "en-US"; }
        public Task<bool> Speak(bool playWarningSound, string message)
        {
            Spoken.Add(message);
            return Task.FromResult(true);
        }
        public bool IsSpeaking() { return false; }
    }
}
