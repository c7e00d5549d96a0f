/*
 * Defines two foreground services whose notifications show text that the background service
 * wrapper places in their public static fields. Each OnStartCommand rebuilds the notification from
 * those fields and calls StartForeground with a fixed id, so a repeated start command replaces the
 * existing notification instead of adding another. The running service uses id 1 and the sync
 * service uses id 2, so both can be shown at once. Both return Sticky, which asks the system to
 * recreate the service after it is killed.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using BravoLia.Runner.Android.Specific.Support;

namespace BravoLia.Runner.Android.Specific
{
    [Service]
    [IntentFilter(new[] { "com.prinovorunner.running" })]
    public class PrinovoRunningService : Service
    {
        // Fixed so that every StartForeground call updates the same notification.
        static readonly int NOTIFICATION_ID = 1;
        // Static fields keep their values between service instances. StartActivity does not reset
        // them, so the defaults, or the last values from an earlier run, show until
        // UpdateActivityStrings sets new ones.
        public static string Message1 = ">>>";
        public static string Message2 = "<<<";
        public static string ActivityType = "";
        // Null means no channel exists below API 26. With the empty default the service stops
        // itself on API 26 and above, so StartActivity must run first.
        public static string ChannelId = "";

        // Binding is not supported; the service is used only through start commands.
        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        public override StartCommandResult OnStartCommand(
            Intent intent, StartCommandFlags flags, int startId)
        {
            Context context = global::Android.App.Application.Context;
            Intent notificationIntent = new Intent(context, typeof(PrinovoRunningService));
            // This pending intent is set on the builder, then replaced below by
            // resultPendingIntent before the notification is posted.
            PendingIntent pendingIntent = PendingIntent.GetActivity(context, 0, notificationIntent, 0);

            // Stopping here keeps the service from posting a notification without a channel on API
            // 26 and above.
            if (string.IsNullOrEmpty(ChannelId) && Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                StopSelf();
                return StartCommandResult.NotSticky;
            }

            Notification notification = null;
            // The channel-less builder is used when ChannelId is null or empty, or below API 26;
            // otherwise the channel builder is used.
            if (string.IsNullOrEmpty(ChannelId) || Build.VERSION.SdkInt < BuildVersionCodes.O)
                notification = new Notification.Builder(context)
                    .SetContentTitle(ActivityType + " - " + Message1)
                    .SetContentText(Message2)
                    .SetSmallIcon(Resource.Drawable.prinovo_notification_icon)
                    .SetContentIntent(pendingIntent)
                    .SetProgress(0, 0, true)
                    .SetOnlyAlertOnce(true)
                    .Build();
            else
                notification = new Notification.Builder(context, ChannelId)
                    .SetContentTitle(ActivityType + " - " + Message1)
                    .SetContentText(Message2)
                    .SetSmallIcon(Resource.Drawable.prinovo_notification_icon)
                    .SetContentIntent(pendingIntent)
                    .SetProgress(0, 0, true)
                    .SetOnlyAlertOnce(true)
                    .Build();
            Intent resultIntent = new Intent(context, typeof(AutoCloseActivity));
            // SingleTop together with ClearTop reuses an existing AutoCloseActivity at the top of
            // the task instead of stacking a new one when the notification is tapped.
            resultIntent.SetFlags(ActivityFlags.SingleTop | ActivityFlags.ClearTop);
            PendingIntent resultPendingIntent = PendingIntent.GetActivity(context, 0, resultIntent, 0);

            // Overrides the content intent set in the builder, so tapping the notification opens
            // AutoCloseActivity.
            notification.ContentIntent = resultPendingIntent;

            // Enlist this instance of the service as a foreground service
            StartForeground(NOTIFICATION_ID, notification);
            return StartCommandResult.Sticky;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }

    [Service]
    [IntentFilter(new[] { "com.prinovorunner.sync" })]
    public class PrinovoSyncService : Service
    {
        // Id 2 keeps the sync notification separate from the running notification.
        static readonly int NOTIFICATION_ID = 2;
        public static string Message = ">>>";
        // Set to true after each foreground start and set to false by StopSync in the wrapper.
        public static bool IsRunning = false;
        public static string ChannelId = "";

        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        public override StartCommandResult OnStartCommand(
            Intent intent, StartCommandFlags flags, int startId)
        {
            Context context = global::Android.App.Application.Context;
            Intent notificationIntent = new Intent(context, typeof(PrinovoRunningService));
            PendingIntent pendingIntent = PendingIntent.GetActivity(context, 0, notificationIntent, 0);

            Notification notification = null;
            // Only a null id selects the channel-less builder, and the wrapper stores null below
            // API 26.
            if (ChannelId == null)
                notification = new Notification.Builder(context)
                    .SetContentTitle("Prinovo Runner")
                    .SetContentText(Message)
                    .SetSmallIcon(Resource.Drawable.prinovo_notification_icon)
                    .SetContentIntent(pendingIntent)
                    .SetProgress(0, 0, true)
                    .SetOnlyAlertOnce(true)
                    .Build();
            else
                notification = new Notification.Builder(context, ChannelId)
                    .SetContentTitle("Prinovo Runner")
                    .SetContentText(Message)
                    .SetSmallIcon(Resource.Drawable.prinovo_notification_icon)
                    .SetContentIntent(pendingIntent)
                    .SetProgress(0, 0, true)
                    .SetOnlyAlertOnce(true)
                    .Build();

            Intent resultIntent = new Intent(context, typeof(AutoCloseActivity));
            resultIntent.SetFlags(ActivityFlags.SingleTop | ActivityFlags.ClearTop);
            PendingIntent resultPendingIntent = PendingIntent.GetActivity(context, 0, resultIntent, 0);
            notification.ContentIntent = resultPendingIntent;

            // Enlist this instance of the service as a foreground service
            StartForeground(NOTIFICATION_ID, notification);
            IsRunning = true;
            return StartCommandResult.Sticky;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
