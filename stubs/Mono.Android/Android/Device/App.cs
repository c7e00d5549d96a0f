// Stand-in for Mono.Android's Android.App notifications and services: what is posted and started is recorded in Android.Host.Device.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }

    public enum StartCommandResult
    {
        Sticky = 1,
        NotSticky = 2,
        RedeliverIntent = 3,
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2,
    }

    public abstract class Service : ContextWrapper
    {
        public virtual IBinder OnBind(Intent intent) => null;
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public virtual void OnDestroy() { }

        public void StopSelf() => StopService(new Intent(this, GetType()));

        /// <summary>
        /// A zero id is posted like any other, where Android rejects it; the service itself is not
        /// marked as running in the foreground.
        /// </summary>
        public void StartForeground(int id, Notification notification) =>
            ((NotificationManager)Host.Device.GetSystemService("notification")).Notify(id, notification);
    }

    public enum NotificationImportance
    {
        Default = 3,
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        internal NotificationManager() { }

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            // An existing id is replaced whole, importance included, where Android keeps the
            // channel and updates only its name and description.
            lock (Host.Device.Channels)
                Host.Device.Channels[channel.Id] = channel;
        }

        public void Notify(int id, Notification notification)
        {
            // Each call adds an entry, so posting one id twice leaves both, where Android replaces
            // the earlier notification with that id.
            lock (Host.Device.Notifications)
                Host.Device.Notifications.Add(new KeyValuePair<int, Notification>(id, notification));
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Intent intent, int requestCode, PendingIntentFlags flags) { Intent = intent; RequestCode = requestCode; Flags = flags; }
        public Intent Intent { get; }
        public int RequestCode { get; }
        public PendingIntentFlags Flags { get; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            new PendingIntent(intent, requestCode, flags);
    }

    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; private set; }
        public string Title { get; private set; }
        public string Text { get; private set; }
        public int SmallIcon { get; private set; }
        public bool Indeterminate { get; private set; }
        public bool OnlyAlertOnce { get; private set; }
        public bool AutoCancel { get; private set; }
        public Style NotificationStyle { get; private set; }
        public PendingIntent ContentIntent { get; set; }

        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();

            public Builder(Context context) { }
            public Builder(Context context, string channelId) { notification.ChannelId = channelId; }

            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            public Builder SetSmallIcon(int icon) { notification.SmallIcon = icon; return this; }
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            /// <summary>
            /// max and progress are ignored; only the indeterminate flag is kept.
            /// </summary>
            public Builder SetProgress(int max, int progress, bool indeterminate) { notification.Indeterminate = indeterminate; return this; }
            public Builder SetOnlyAlertOnce(bool onlyAlertOnce) { notification.OnlyAlertOnce = onlyAlertOnce; return this; }
            public Builder SetStyle(Style style) { notification.NotificationStyle = style; return this; }
            public Builder SetAutoCancel(bool autoCancel) { notification.AutoCancel = autoCancel; return this; }
            public Notification Build() => notification;
        }

        public abstract class Style : Java.Lang.Object
        {
        }

        public class InboxStyle : Style
        {
            public string BigContentTitle { get; private set; }
            public List<string> Lines { get; } = new List<string>();
            public InboxStyle SetBigContentTitle(string title) { BigContentTitle = title; return this; }
            public InboxStyle AddLine(string line) { Lines.Add(line); return this; }
        }
    }
}
