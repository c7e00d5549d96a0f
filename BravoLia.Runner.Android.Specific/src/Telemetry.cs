/*
 * Sends analytics events and error reports to both Firebase Analytics and App Center. The
 * constructor resolves the current top activity, so one must exist by then. It gets the Firebase
 * instance, starts App Center with its Analytics and Crashes modules, and attaches recent logger
 * traces to every crash report. All SendEvent overloads and SendView pack their dimensions into a
 * dictionary and pass it to _sendEvent, which logs the same event to both services. SendException
 * reports handled errors with caller-supplied text attachments, and SetUserId tags both services
 * with the same user.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Utilities;
using Firebase.Analytics;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using MvvmCross;

namespace BravoLia.Runner.Android.Specific
{
    public class Telemetry : ITelemetry
    {
        private readonly FirebaseAnalytics firebaseAnalytics;

        public Telemetry()
        {
            var currentActivity = Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>();

            // Obtain the FirebaseAnalytics instance.
            firebaseAnalytics = FirebaseAnalytics.GetInstance(currentActivity.Activity.ApplicationContext);
            AppCenter.Start("<APP_CENTER_SECRET>",
                   typeof(Analytics), typeof(Crashes));
            // Each crash report gets one text attachment named last-events.txt, holding the traces
            // PrinovoLogger returns at the time of the report.
            Crashes.GetErrorAttachments = (ErrorReport report) =>
                new[] { ErrorAttachmentLog.AttachmentWithText(PrinovoLogger<int>.GetLastTraces(), "last-events.txt") };
        }

        private void _sendEvent(string label, Dictionary<string,string> dimensions)
        {
            // Any exception from building the bundle or logging the event is swallowed, so sending
            // an event never throws to the caller.
            try
            {
                Bundle bundle = new Bundle();

                if (dimensions != null)
                {
                    foreach (var dimension in dimensions)
                    {
                        bundle.PutString(dimension.Key, dimension.Value);
                    }
                }
                // Every Firebase event carries value=1 along with the dimensions. App Center gets
                // only the dimensions.
                bundle.PutInt("value", 1);

                firebaseAnalytics.LogEvent(label, bundle);
                if (dimensions != null)
                {
                    Analytics.TrackEvent(label, dimensions);
                }
                else
                {
                    Analytics.TrackEvent(label);
                }
            }
            catch
            {
            }
        }

        public void SendEvent(string eventName)
        {
            _sendEvent(eventName, null);
        }

        public void SendEvent(string eventName, string dimName1, string dimValue1)
        {
            // A dictionary initializer calls Add. In the two-dimension overload, equal names throw
            // ArgumentException here, before _sendEvent's try block is reached.
            _sendEvent(eventName, new Dictionary<string, string>() { { dimName1, dimValue1 } });
        }

        public void SendEvent(string eventName, string dimName1, string dimValue1, string dimName2, string dimValue2)
        {
            _sendEvent(eventName, new Dictionary<string, string>() { { dimName1, dimValue1 }, { dimName2, dimValue2 } });
        }

        public void SendView(string screenName)
        {
            try
            {
                // A screen view is logged as an event named after the screen, with
                // category=Navigation.
                SendEvent(screenName, "category", "Navigation");
            }
            catch
            {
            }
        }

        public void SendException(Exception e, IDictionary<String, String> properties, IDictionary<string, string> attachments_in)
        {
            // With no attachments, an empty array is passed on rather than null.
            ErrorAttachmentLog[] attachments = new ErrorAttachmentLog[0];
            if (attachments_in != null)
            {
                attachments = new ErrorAttachmentLog[attachments_in.Count];
                int i = 0;
                foreach (var attachment in attachments_in)
                {
                    // The dictionary key becomes the attachment's file name and the value becomes
                    // its text.
                    attachments[i++] = ErrorAttachmentLog.AttachmentWithText(attachment.Value, attachment.Key);
                }
            }
            Crashes.TrackError(e, properties, attachments);
        }

        public void SetUserId(string userId)
        {
            firebaseAnalytics.SetUserId(userId);
            AppCenter.SetUserId(userId);
        }
    }
}
