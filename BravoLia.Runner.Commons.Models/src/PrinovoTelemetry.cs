/*
 * Static front end for usage telemetry: every call forwards to one ITelemetry service, which is
 * resolved from the MvvmCross container on first use and then cached.
 * SendModelTelemetryInformation reads the stored local settings and the current user to report
 * which sensors and options are on.
 */
using System;
using System.Collections.Generic;
using MvvmCross;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Proxies;

namespace BravoLia.Runner.Commons.Models
{
    public static class PrinovoTelemetry
    {
        private static ITelemetry _deviceTelemetry = null;
        static ITelemetry Instance
        {
            get
            {
                // Resolved lazily, so the container must have ITelemetry registered before the
                // first telemetry call, not before this class loads.
                if (_deviceTelemetry == null)
                    _deviceTelemetry = Mvx.IoCProvider.Resolve<BravoLia.Runner.Commons.Abstractions.ITelemetry>();
                return _deviceTelemetry;
            }
        }

        public static void Page(string name)
        {
            Instance.SendView(name);
        }

        public static void SendModelTelemetryInformation()
        {
            // Each enabled option sends one event in the settings category, with the sensor type
            // as label; the take-me-home event has an empty label. Exactly one user-type event is
            // always sent, premium or free.
            if (LocalSettings.Instance.HeartRateMonitor)
                Instance.SendEvent("settings", "heart-monitor", LocalSettings.Instance.HeartRateMonitorType);

            if (LocalSettings.Instance.StepSensorMonitor)
                Instance.SendEvent("settings", "step-sensor", LocalSettings.Instance.StepSensorMonitorType);

            if (LocalSettings.Instance.TakeMeHome)
                Instance.SendEvent("settings", "take-me-home", "");

            if (UserManager.Instance.User.IsPremium)
                Instance.SendEvent("settings", "user-type", "premium");
            else
                Instance.SendEvent("settings", "user-type", "free");
        }

        public static void SendEvent(string category, string action, string label)
        {
            Instance.SendEvent(category, action, label);
        }

        public static void SendException(Exception e, IDictionary<string, string> properties = null, IDictionary<string, string> attachments_in = null)
        {
            Instance.SendException(e, properties, attachments_in);
        }

        public static void StartLiveActivity()
        {
            Instance.SendEvent("LiveActivityStart");
        }

        public static void AudioMessageReceived()
        {
            Instance.SendEvent("LiveActivityMessage");
        }
        internal static void SendActivityTelemetry()
        {
            
        }
    }
}
