// Stand-in for Mono.Android's Android.Hardware: the sensors present and their readings come from Android.Host.Device.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace Android.Hardware
{
    public enum SensorType
    {
        Pressure = 6,
        StepCounter = 19,
    }

    public enum SensorDelay
    {
        Normal = 3,
    }

    public enum SensorStatus
    {
        Unreliable = 0,
        AccuracyLow = 1,
        AccuracyMedium = 2,
        AccuracyHigh = 3,
    }

    public interface ISensorEventListener : IJavaObject
    {
        void OnAccuracyChanged(Sensor sensor, SensorStatus accuracy);
        void OnSensorChanged(SensorEvent e);
    }

    public class Sensor : Java.Lang.Object
    {
        internal Sensor(SensorType type) { Type = type; }
        public SensorType Type { get; }
    }

    public class SensorEvent : Java.Lang.Object
    {
        internal SensorEvent(Sensor sensor, IList<float> values) { Sensor = sensor; Values = values; }
        public Sensor Sensor { get; }
        public IList<float> Values { get; }
    }

    public class SensorManager : Java.Lang.Object
    {
        public const float PressureStandardAtmosphere = 1013.25f;

        readonly Dictionary<SensorType, Sensor> sensors = new Dictionary<SensorType, Sensor>();
        readonly List<KeyValuePair<ISensorEventListener, Sensor>> listeners = new List<KeyValuePair<ISensorEventListener, Sensor>>();

        internal SensorManager() { }

        // Altitude in metres from the pressure (hPa) by the international barometric formula, against the pressure p0 at sea level.
        public static float GetAltitude(float p0, float p) => 44330f * (1f - MathF.Pow(p / p0, 1f / 5.255f));

        public Sensor GetDefaultSensor(SensorType type)
        {
            lock (listeners)
            {
                if (!Host.Device.Sensors.Contains(type))
                    return null;
                if (!sensors.TryGetValue(type, out Sensor sensor))
                    sensors[type] = sensor = new Sensor(type);
                return sensor;
            }
        }

        /// <summary>
        /// The sampling period is ignored here; Android uses it as the rate it asks of the sensor.
        /// </summary>
        public bool RegisterListener(ISensorEventListener listener, Sensor sensor, SensorDelay samplingPeriod)
        {
            if (listener == null || sensor == null)
                return false;
            lock (listeners)
                listeners.Add(new KeyValuePair<ISensorEventListener, Sensor>(listener, sensor));
            return true;
        }

        public void UnregisterListener(ISensorEventListener listener)
        {
            lock (listeners)
                listeners.RemoveAll(l => l.Key == listener);
        }

        public void UnregisterListener(ISensorEventListener listener, Sensor sensor)
        {
            lock (listeners)
                listeners.RemoveAll(l => l.Key == listener && l.Value == sensor);
        }

        internal void Deliver(SensorType type, float[] values)
        {
            List<KeyValuePair<ISensorEventListener, Sensor>> receivers;
            lock (listeners)
                receivers = listeners.Where(l => l.Value.Type == type).ToList();
            // Listeners are called on the feeding thread, each with its own copy of the values,
            // while Android posts sensor events to the main looper unless given a handler;
            // OnAccuracyChanged is never called here.
            foreach (var receiver in receivers)
                receiver.Key.OnSensorChanged(new SensorEvent(receiver.Value, (float[])values.Clone()));
        }
    }
}
