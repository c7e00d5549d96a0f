/*
 * Shows dialogs and system notifications on the current top activity resolved through MvvmCross.
 * Each async dialog method wraps AlertDialog button callbacks in a TaskCompletionSource and
 * completes it from a button or from the dialog's cancel event, so the returned task always ends
 * once the dialog closes. The callback-style methods call their async partner and run the callback
 * in a ContinueWith continuation, so the callback is not guaranteed to run on the UI thread.
 * ToastNotification creates the notification channel once on API level 26 or later and posts a
 * notification that opens AutoCloseActivity when tapped. The target activity must be available
 * when each method runs.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Widget;
using BravoLia.Runner.Android.Specific.Support;
using BravoLia.Runner.Commons.Abstractions;
using MvvmCross;

namespace BravoLia.Runner.Android.Specific
{
    public class UserInteraction : IUserInteraction
    {
        /// <summary>
        /// Caches the channel id after the first notification. Below API level 26 it stays null, so
        /// channel creation is tried again on each call and returns null each time.
        /// </summary>
        string _channelId;

        /// <summary>
        /// Returns the given id once the channel is registered, or null below API level 26. The
        /// caller uses null to pick the channel-less builder.
        /// </summary>
        string _createNotificationChannel(string channelid_in, string channel_name)
        {
            string channelId = null;
            if ((int)global::Android.OS.Build.VERSION.SdkInt >= 26)
            {

                // Create the NotificationChannel.
                channelId = channelid_in;
                global::Android.App.NotificationChannel notificationChannel = 
                    new global::Android.App.NotificationChannel(channelId, channel_name, global::Android.App.NotificationImportance.Default);
                // get the NotificationManager:
                NotificationManager notificationManager = Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>()?.Activity.GetSystemService(
                    Context.NotificationService) as NotificationManager;

                // Notify the manager of the updated channel and redraw the notification area
                notificationManager.CreateNotificationChannel(notificationChannel);
            }
            return channelId;
        }

        /// <summary>
        /// ContinueWith runs whatever the task's outcome, so done is called after both a button
        /// press and a cancel.
        /// </summary>
        public void Alert(string message, Action done = null, string title = "", string okButton = "OK")
        {
            AlertAsync(message, title, okButton).ContinueWith(_ =>
            {
                if (done != null)
                {
                    done();
                }
            });
        }

        public Task AlertAsync(string message, string title = "", string okButton = "OK")
        {
            var activity = Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>().Activity;

            // The task completes when the button is pressed or the dialog is dismissed another
            // way.
            var tcs = new TaskCompletionSource<bool>();

            var builder = new AlertDialog.Builder(activity);

            builder.SetTitle(title);
            builder.SetMessage(message);

            //aceptar
            builder.SetPositiveButton(okButton, (senderAlert, args) => {
                // Every button press shows a short toast of its label followed by "!"; for
                // example, "OK" shows "OK!".
                Toast.MakeText(activity, okButton + "!", ToastLength.Short).Show();
                tcs.SetResult(true);
            });

            Dialog dialog = builder.Create();
            // Back or a touch outside the dialog completes the task with true, the same as the
            // button. TrySetResult leaves a result the button already set untouched.
            dialog.CancelEvent += (sender, args) => tcs.TrySetResult(true);
            dialog.Show();
            
            return tcs.Task;
        }


        /// <summary>
        /// The answer callback receives the integer documented on ConfirmWithNeutralAsync: 1, 2 or
        /// 3.
        /// </summary>
        public void ConfirmWithNeutral(string message, Action<int> answer, string title, string positiveButton, string negativeButton, string neutralButton)
        {
            ConfirmWithNeutralAsync(message, title, positiveButton, negativeButton, neutralButton).ContinueWith(button =>
            {
                answer(button.Result);
            });
        }

        /// <summary>
        /// ConfirmWithNeutralAsync
        /// </summary>
        /// <returns>
        /// 1:positiveButton
        /// 2:neutralButton
        /// 3:negativeButton, or the dialog dismissed
        /// </returns>
        /// <param name="message">Mensaje.</param>
        /// <param name="title">Título.</param>
        /// <param name="positiveButton">Label for positive button</param>
        /// <param name="negativeButton">Label for negative button</param>
        /// <param name="neutralButton">Label for neutral button</param>
        public Task<int> ConfirmWithNeutralAsync(string message, string title, string positiveButton, string negativeButton, string neutralButton)
        {
            var activity = Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>().Activity;

            var tcs = new TaskCompletionSource<int>();

            var builder = new AlertDialog.Builder(activity);

            builder.SetTitle(title);
            builder.SetMessage(message);


            builder.SetPositiveButton(positiveButton, (senderAlert, args) => {
                Toast.MakeText(activity, positiveButton + "!", ToastLength.Short).Show();
                tcs.SetResult(1);
            });

            builder.SetNeutralButton(neutralButton, (senderAlert, args) => {
                Toast.MakeText(activity, neutralButton + "!", ToastLength.Short).Show();
                tcs.SetResult(2);
            });

            builder.SetNegativeButton(negativeButton, (senderAlert, args) => {
                Toast.MakeText(activity, negativeButton + "!", ToastLength.Short).Show();
                tcs.SetResult(3);
            });

            AlertDialog dialog = builder.Create();
            // A cancelled dialog reports 3, so callers can't tell it apart from the negative
            // button.
            dialog.CancelEvent += (sender, args) => tcs.TrySetResult(3);
            dialog.Show();

            return tcs.Task;
        }

        public void Confirm(string message, Action<bool> answer, string title = null, string okButton = "OK", string cancelButton = "Cancel")
        {
            ConfirmAsync(message, title, okButton, cancelButton).ContinueWith(button =>
            {
                // Answer gets false both for the cancel button and for a dismissed dialog.
                answer(button.Result);
            });
        }

        public  Task<bool> ConfirmAsync(string message, string title = "", string okButton = "OK", string cancelButton = "Cancel")
        {
            var activity = Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>().Activity;

            var tcs = new TaskCompletionSource<bool>();

            var builder = new AlertDialog.Builder(activity);


            builder.SetTitle(title);
            builder.SetMessage(message);


            builder.SetPositiveButton(okButton, (senderAlert, args) => {
                Toast.MakeText(activity, okButton + "!", ToastLength.Short).Show();
                tcs.SetResult(true);
            });

            builder.SetNegativeButton(cancelButton, (senderAlert, args) => {
                Toast.MakeText(activity, cancelButton + "!", ToastLength.Short).Show();
                tcs.SetResult(false);
            });

            AlertDialog dialog = builder.Create();
            // Cancelling maps to false, the same result as the cancel button.
            dialog.CancelEvent += (sender, args) => tcs.TrySetResult(false);
            dialog.Show();
            return tcs.Task;
        }

        public  void ToastNotification(string message, string title, string groupId)
        {
            var activity = Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>().Activity;


            // The channel is named "Other" with id "CR-Other" and default importance. It is
            // created only once per instance on API level 26 or later.
            if (_channelId == null)
            {
                _channelId = _createNotificationChannel("CR-Other", "Other");
            }

            // Inbox style with one line lets the expanded notification show the full message under
            // the title.
            Notification.InboxStyle notificationBigTextStyle = new Notification.InboxStyle();
            notificationBigTextStyle.SetBigContentTitle(title);
            notificationBigTextStyle.AddLine(message);

            Notification notification;

            // Below API level 26 there is no channel, so the older builder without a channel id is
            // used.
            if (_channelId != null)
            {
                notification = new Notification.Builder(activity, _channelId)
            .SetContentTitle(title)
            .SetContentText(message)
            .SetSmallIcon(Resource.Drawable.prinovo_notification_icon)
                        .SetStyle(notificationBigTextStyle)
            .SetAutoCancel(true)
            .Build();
            }
            else
            {
                notification = new Notification.Builder(activity)
            .SetContentTitle(title)
            .SetContentText(message)
            .SetSmallIcon(Resource.Drawable.prinovo_notification_icon)
                        .SetStyle(notificationBigTextStyle)
            .SetAutoCancel(true)
            .Build();
            }

            // Tapping opens AutoCloseActivity, which finishes at once. With SetAutoCancel, a tap
            // in effect only clears the notification.
            Intent resultIntent = new Intent(activity, typeof(AutoCloseActivity));
            resultIntent.SetFlags(ActivityFlags.SingleTop | ActivityFlags.ClearTop);
            // Uses request code 0 and no flags. Every notification shares this same intent.
            PendingIntent resultPendingIntent = PendingIntent.GetActivity(activity, 0, resultIntent, 0);
            notification.ContentIntent = resultPendingIntent;

            NotificationManager notificationManager = activity.GetSystemService(
            Context.NotificationService) as NotificationManager;

            Random randomNumbers = new Random();

            // Next's upper bound is exclusive, so the id is from 0 to 99998. A repeated id
            // replaces the notification already shown with that id.
            notificationManager.Notify(randomNumbers.Next(0,99999), notification);
        }

    }
}
