/*
 * Opens the app's store listing for rating. It tries the market scheme first and falls back to the
 * web store page when no app handles that scheme. Returns false only when there is no top
 * activity.
 */
using System;
using Android.App;
using Android.Content;
using BravoLia.Runner.Commons.Abstractions;
using MvvmCross;

namespace BravoLia.Runner.Android.Specific
{
    public class StoreManager : IStoreManager
    {
        public bool RateThisApp()
        {
            var activity = getCurrentActivity();
            if (activity != null)
            {
                var uri = global::Android.Net.Uri.Parse("market://details?id=" + activity.PackageName);
                var intent = new Intent(Intent.ActionView, uri);
                // NoHistory keeps the store out of the back stack once the user leaves it.
                // NewDocument with MultipleTask opens the listing as a separate task.
                intent.AddFlags(ActivityFlags.NoHistory | ActivityFlags.NewDocument | ActivityFlags.MultipleTask);
                try
                {
                    activity.StartActivity(intent);
                }
                catch (ActivityNotFoundException)
                {
                    // The web page fallback opens without the flags used above.
                    activity.StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse("http://play.google.com/store/apps/details?id=" + activity.PackageName)));
                }
                return true;
            }
            return false;
        }

        global::Android.App.Activity getCurrentActivity()
        {
            return Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>()?.Activity;
        }
    }
}
