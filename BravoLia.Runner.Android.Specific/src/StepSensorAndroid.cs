/*
 * Wraps Android's step counter sensor behind IStepSensor. The object registers itself as the
 * listener, so the sensor service pushes readings into OnSensorChanged, which stores the latest
 * count and its arrival time for the CurrentStepCount and LastEventDateTime getters. Initialize
 * checks or requests the activity-recognition permission. Start and Stop register and unregister
 * with the SensorManager of the current top activity, guarded by isStarted.
 */
using System;
using Android.Content;
using Android.Hardware;
using Android.Runtime;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Utilities;
using Java.Lang;
using MvvmCross;
using MvvmCross.Platforms.Android;
using static Android.Hardware.SensorManager;

namespace BravoLia.Runner.Android.Specific
{
    public class StepSensorAndroid : Java.Lang.Object, IStepSensor, ISensorEventListener
    {
        /// <summary>
        /// Set only once registration has actually happened. Start and Stop both leave it unchanged
        /// when no top activity is available, so a later call can retry.
        /// </summary>
        private bool isStarted;

        private int lastCounterSteps;

        /// <summary>
        /// Holds the fixed date from the constructor until the first step event replaces it with
        /// the local arrival time.
        /// </summary>
        private DateTime lastCounterStepsDateTime;

        public StepSensorAndroid()
        {
            lastCounterStepsDateTime = new DateTime(1972, 1, 1);
        }

        public override string ToString() => DeviceName;

        public int CurrentStepCount => lastCounterSteps;

        public DateTime LastEventDateTime => lastCounterStepsDateTime;

        public string DeviceName => "Android's pedometer";

        /// <summary>
        /// Stop must come first because Start does nothing while isStarted is true. The restart
        /// also zeroes lastCounterSteps.
        /// </summary>
        public void Reset()
        {
            Stop();
            Start();
        }

        public bool Initialize()
        {
            var result = false;
            var androidActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

            if (androidActivity != null)
            {
                // Returns true only when the permission is already granted. Otherwise the request
                // is sent with request code 1 and false is returned at once, since the user's
                // answer arrives later. False also comes back when there is no top activity.
                if (androidActivity.CheckSelfPermission(global::Android.Manifest.Permission.ActivityRecognition) != global::Android.Content.PM.Permission.Granted)
                {
                    androidActivity.RequestPermissions(new string[] { global::Android.Manifest.Permission.ActivityRecognition }, 1);
                    result = false;
                }
                else
                {
                    result = true;
                }
            }

            return result;
        }

        public void Start()
        {
            if (!isStarted)
            {
                lastCounterSteps = 0;
                var androidActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

                if (androidActivity != null)
                {
                    var sensorManager = (SensorManager)androidActivity.GetSystemService(Context.SensorService);
                    var sensor = sensorManager.GetDefaultSensor(SensorType.StepCounter);
                    sensorManager.RegisterListener(this, sensor, SensorDelay.Normal);
                    PrinovoLogger<StepSensorAndroid>.Trace("StepSensorAndroid - Listener registered succssfully");
                    isStarted = true;
                }
            }
        }

        public void Stop()
        {
            if (isStarted)
            {
                var androidActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

                if (androidActivity != null)
                {
                    var sensorManager = (SensorManager)androidActivity.GetSystemService(Context.SensorService);
                    var sensor = sensorManager.GetDefaultSensor(SensorType.StepCounter);
                    sensorManager.UnregisterListener(this);
                    PrinovoLogger<StepSensorAndroid>.Trace("StepSensorAndroid - Listener registered succssfully");
                    isStarted = false;
                }
            }
        }

        public void OnAccuracyChanged(Sensor sensor, [GeneratedEnum] SensorStatus accuracy)
        {
        }

        public void OnSensorChanged(SensorEvent e)
        {
            if (e.Sensor.Type == SensorType.StepCounter)
            {
                // The step counter reports a cumulative float total, which this cast truncates.
                // After Start, the zero is therefore replaced by that total, not by a count since
                // Start.
                lastCounterSteps = (int)e.Values[0];
                lastCounterStepsDateTime = DateTime.Now;
            }
        }
    }
}
