/*
 * Subscribes the device to Firebase messaging topics, registers the notification channel for other
 * notifications and checks whether Google Play Services is available. A companion Firebase service
 * is called on each token refresh and logs the new token.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.OS;
using Android.Util;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Utilities;
using Firebase.Iid;
using Firebase.Messaging;
using MvvmCross;

namespace BravoLia.Runner.Android.Specific
{
    public class NotificationManagement : INotificationManagement
    {
        /// <summary>
        /// Id and name of the channel registered by CreateNotificationChannel. Notifications meant
        /// for this channel must use the same id.
        /// </summary>
        internal static readonly string CHANNEL_ID = "CR-Other";
        internal static readonly string CHANNEL_ID_Name = "Other";
        internal static readonly int NOTIFICATION_ID = 100;
        public NotificationManagement()
        {
        }
        /// <summary>
        /// A null array is skipped. The result is true in every case, so it does not report whether
        /// any subscription succeeded.
        /// </summary>
        public bool SubscribeToTopics(string[] topics)
        {
            if (topics != null)
            {
                foreach (var topic in topics)
                {
                    // Subscribe device to messaging topic
                    Firebase.Messaging.FirebaseMessaging.Instance.SubscribeToTopic(topic);
                }
            }

            return true;
        }

        /// <summary>
        /// Same handling as SubscribeToTopics: null is skipped and the result is always true.
        /// </summary>
        public bool UnsubscribeFromTopics(string[] topics)
        {
            if (topics != null)
            {
                foreach (var topic in topics)
                {
                    // Unsubscribe device from messaging topic
                    Firebase.Messaging.FirebaseMessaging.Instance.UnsubscribeFromTopic(topic);
                }
            }

            return true;
        }

        public bool CreateNotificationChannel()
        {
            // Android has no channels below API 26, so the method reports success without doing
            // anything.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
                return true;

            // Notification channels are new in API 26 (and not a part of the
            // support library). 
            var channel = new NotificationChannel(CHANNEL_ID, CHANNEL_ID_Name, NotificationImportance.Default)
            {
                Description = "Firebase Cloud Messages appear in this channel"
            };

            var notificationManager = Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>()?.Activity?.GetSystemService(Context.NotificationService) as NotificationManager;
            notificationManager.CreateNotificationChannel(channel);

            return true;
        }

        public bool IsNotificationServiceAvailable()
        {
            // Any result code other than Success is logged and false is returned. When the user
            // can resolve the error, the log holds its readable error string.
            int isAvailable = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>().Activity);
            if (isAvailable != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(isAvailable))
                {
                    PrinovoLogger<NotificationManagement>.Trace("Android Notification: " + GoogleApiAvailability.Instance.GetErrorString(isAvailable));
                }
                else
                {
                    PrinovoLogger<NotificationManagement>.Trace("Android Notification: This device is not supported");
                }
                return false;
            }
            else
            {
                PrinovoLogger<NotificationManagement>.Trace("Android Notification: Google Play Services is available");
                return true;
            }
        }
    }

    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class PrinovoRunnerFirebaseIIDService : FirebaseInstanceIdService
    {
        const string TAG = "PrinovoRunnerFirebaseIIDService";

        public override void OnTokenRefresh()
        {
            // Reads the current token after a refresh, logs it and passes it to
            // SendRegistrationToServer.
            var refreshedToken = FirebaseInstanceId.Instance.Token;
            Log.Debug(TAG, "Refreshed token: " + refreshedToken);
            SendRegistrationToServer(refreshedToken);
        }

        private void SendRegistrationToServer(string token)
        {
        }
    }
}
