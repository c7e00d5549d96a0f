/*
 * Keeps the CPU running through a partial wake lock taken from a PowerManager, which is looked up
 * lazily via the current top activity's application context. BeginWakeLock acquires the lock and
 * EndWakeLock releases it.
 */
using Android.App;
using BravoLia.Runner.Commons.Abstractions;
using Android.Content;
using Android.OS;
using MvvmCross;
using MvvmCross.Platforms.Android;

namespace BravoLia.Runner.Android.Specific
{
    public class WakeLockManager : IWakelockManager
    {
        PowerManager _pm;
        PowerManager.WakeLock _wl;

        PowerManager PowerManager
        {
            get
            {
                if (_pm == null)
                {
                    var context = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>()?.Activity?.ApplicationContext;
                    _pm = (PowerManager)context.GetSystemService(Context.PowerService);
                }

                return _pm;
            }
        }


        public void BeginWakeLock()
        {
            try
            {
                // Any failure in creating or acquiring the lock is swallowed, so the caller sees
                // no error.
                _wl = PowerManager.NewWakeLock(WakeLockFlags.Partial, "myPrinovoLock");
                _wl.Acquire();
            }
            catch { }
        }

        public void EndWakeLock()
        {
            _wl?.Release();
            _wl?.Dispose();
            _wl = null;
            // Clearing the cached manager makes the next BeginWakeLock resolve it again.
            _pm = null;
        }
    }
}
