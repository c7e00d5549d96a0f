/*
 * Vibrates the device for the given number of milliseconds through the Vibrator service of the
 * current top activity. With no top activity the call does nothing.
 */
using BravoLia.Runner.Commons.Abstractions;
using MvvmCross;
using MvvmCross.Platforms.Android;

namespace BravoLia.Runner.Android.Specific
{
    public class DeviceVibrate: IDeviceVibrate
    {
        public void Vibrate(int milliseconds)
        {
            var mvxCurrentTopActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
            var activity = mvxCurrentTopActivity?.Activity;
            if (activity != null)
            {
                var vib = ((global::Android.OS.Vibrator)activity.GetSystemService(global::Android.Content.Context.VibratorService));
                vib.Vibrate(milliseconds);
            }

        }
    }
}
