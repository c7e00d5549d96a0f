/*
 * Builds and caches the list of step sensors the device offers, and looks them up by device name.
 * The list is built on first use. It holds one StepSensorAndroid only when the device runs API
 * level 19 or later and reports the step-counter feature; otherwise it is empty. Reset unregisters
 * sensors that are Android sensor listeners, disposes them and clears the cache, so the next
 * enumeration builds fresh instances. GetStepSensorByName goes through the enumerator property, so
 * it also triggers the first build.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Hardware;
using BravoLia.Runner.Android.Specific;
using BravoLia.Runner.Commons.Abstractions;
using MvvmCross;

namespace BravoLia.Runner.Android.Specific
{
    public class StepSensorAndroidEnumerator: IStepSensorEnumerator
    {
        /// <summary>
        /// Null means the list has not been built yet, or was cleared by Reset.
        /// </summary>
        private List<IStepSensor> _list =  null;

        public void Reset()
        {
            // Sensors that are also Android sensor listeners are unregistered and disposed before the cache is
            // dropped; the next enumeration builds fresh instances.
            if (_list != null)
            {
                foreach (IStepSensor item in _list)
                {
                    if (item is ISensorEventListener listener)
                    {
                        // The sensor manager is fetched once for each listener. If it can't be
                        // resolved, unregistering is skipped but the listener is still disposed.
                        var sensorManager = Application.Context.GetSystemService(global::Android.Content.Context.SensorService) as SensorManager;
                        sensorManager?.UnregisterListener(listener);
                        listener.Dispose();
                    }
                }
            }
            _list = null;
        }

        public IEnumerable<IStepSensor> enumerator
        {
            get
            {
                // The result is cached even when it is empty. If there is no top activity at first
                // use, the list stays empty until Reset is called.
                if (_list == null)
                {
                    _list = new List<IStepSensor>();
                    //pedometro
                    if (_isKitKatWithStepCounter())
                    {
                        _list.Add(new StepSensorAndroid());
                    }
                }
                return _list;
            }
        }

        public IStepSensor GetStepSensorByName(string name)
        {
            foreach (IStepSensor item in enumerator)
            {
                // Uses an exact, case-sensitive string match and returns the first match. It
                // returns null when no sensor matches or the list is empty.
                if (item.DeviceName == name)
                {
                    return item;
                }
            }
            return null;        
        }

        private bool _isKitKatWithStepCounter()
        {
            bool kitKatWithStepCounter = false;
            // Needs an MvvmCross top-activity provider registered, because its PackageManager is
            // what answers the feature query.
            var currentActivity = Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>();
            if (currentActivity.Activity != null)
            {
                // Both checks must pass. For example, a device on API level 19 that lacks the
                // step-counter feature gives false.
                kitKatWithStepCounter = ((int)global::Android.OS.Build.VERSION.SdkInt >= 19 &&
                        currentActivity.Activity.PackageManager.HasSystemFeature(
                                      PackageManager.FeatureSensorStepCounter));
            }
            return kitKatWithStepCounter;
        }
    }
}
