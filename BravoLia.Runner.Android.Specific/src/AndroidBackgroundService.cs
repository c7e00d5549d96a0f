/*
 * Starts, refreshes and stops two foreground services through the current top activity resolved
 * from MvvmCross: PrinovoRunningService for an activity in progress and PrinovoSyncService for
 * syncing. The text each service shows is handed over in public static fields on the service
 * classes, and these fields are set before every StartService call. Calling StartService on a
 * service that is already running delivers another start command, so its OnStartCommand rebuilds
 * the notification with the new text. Each start first registers a notification channel and stores
 * its id on the service, so the service can build a channel notification on API 26 and above. Most
 * calls skip the intent when no top activity is available.
 */
using Android.App;
using Android.Content;
using Android.OS;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Utilities;
using MvvmCross;
using System;

namespace BravoLia.Runner.Android.Specific
{
    public class AndroidBackgroundService : IBackgroundService
    {
        /// <summary>
        /// Set by StartActivity and cleared by StopActivity. UpdateActivityStrings does nothing
        /// while it is false, so a text update cannot start the running service again after it was
        /// stopped.
        /// </summary>
        bool IsActivityStarted = false;

        /// <summary>
        /// Registers a channel with default importance and returns channelid_in on API 26 and
        /// above. Below that it returns null, and the services use the channel-less notification
        /// builder when they see null.
        /// </summary>
        string _createNotificationChannel(string channelid_in, string channel_name)
        {
            String channelId = null;
            if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.O)
            {
                channelId = channelid_in;
                var channel = new NotificationChannel(channelId, channel_name, NotificationImportance.Default);
                // The application context is used so that the channel is registered even when no
                // activity is on top.
                var notificationManager = global::Android.App.Application.Context.GetSystemService(Context.NotificationService) as NotificationManager;
                notificationManager.CreateNotificationChannel(channel);
            }
            return channelId;
        }

        public void StartActivity(string activityType)
        {
            IsActivityStarted = true;
            // The static fields are written before the intent is sent, because OnStartCommand
            // reads the activity type and channel from them when it builds the notification.
            PrinovoRunningService.ActivityType = activityType;
            PrinovoRunningService.ChannelId = _createNotificationChannel("CR-Running", "Running");
            var activity = Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>().Activity;
            if (activity != null)
            {
                activity.StartService(
                    new Intent(activity, typeof(PrinovoRunningService)));
            }
        }

        public void StopActivity()
        {
            try
            {
                IsActivityStarted = false;
                var activity = Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>().Activity;
                if (activity != null)
                {
                    activity.StopService(
                        new Intent(activity, typeof(PrinovoRunningService)));
                }
            }
            catch (Exception ex)
            {
                // Resolution failures are logged and swallowed, so stopping never throws to the
                // caller.
                PrinovoLogger<AndroidBackgroundService>.Trace("Unable to resolve activity: " + ex.Message);
            }
        }

        public void UpdateActivityStrings(string message1, string message2)
        {
            if (IsActivityStarted)
            {
                PrinovoRunningService.Message1 = message1;
                PrinovoRunningService.Message2 = message2;
                var activity = Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>().Activity;
                if (activity != null)
                {
                    activity.StartService(
                        new Intent(activity, typeof(PrinovoRunningService)));
                }
            }
        }

        public void StartSync()
        {
            // Resets the text so a new sync does not show the last message from an earlier sync.
            PrinovoSyncService.Message = ">>>";
            PrinovoSyncService.ChannelId = _createNotificationChannel("CR-Sync", "Sync");
            var activity = Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>().Activity;
            if (activity != null)
            {
                activity.StartService(
                    new Intent(activity, typeof(PrinovoSyncService)));
            }
        }

        public void StopSync()
        {
            try
            {
                // Cleared before the stop request is sent. PrinovoSyncService sets it back to true
                // only in OnStartCommand.
                PrinovoSyncService.IsRunning = false;
                var activity = Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>().Activity;
                activity.StopService(
                    new Intent(activity, typeof(PrinovoSyncService)));
            }
            catch (Exception ex)
            {
                PrinovoLogger<AndroidBackgroundService>.Trace("Unable to resolve activity: " + ex.Message);
            }
        }

        public void UpdateSyncString(string message)
        {
            PrinovoSyncService.Message = message;
            var activity = Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>().Activity;
            if (activity != null)
            {
                activity.StartService(
                    new Intent(activity, typeof(PrinovoSyncService)));
            }
        }
    }
}
