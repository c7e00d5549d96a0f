// Stands in for Xamarin.Forms.Forms.Init() of the Android platform: one idempotent Init() that gives
// Xamarin.Forms the platform services and the system resources provider it needs outside a device.
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Headless
{
    public static class HeadlessPlatform
    {
        private static readonly object initLock = new object();
        private static bool initialized;

        /// <summary>
        /// Safe to call any number of times from any test: Xamarin.Forms keeps these in process-wide statics.
        /// </summary>
        public static void Init()
        {
            lock (initLock)
            {
                if (initialized)
                    return;
                Device.PlatformServices = new HeadlessPlatformServices();
                DependencyService.Register<ISystemResourcesProvider, HeadlessSystemResourcesProvider>();
                initialized = true;
            }
        }
    }
}
