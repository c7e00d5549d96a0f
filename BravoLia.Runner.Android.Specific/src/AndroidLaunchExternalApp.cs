/*
 * Shares a text message through the app whose package name is in uri, using an ActionSend intent
 * limited to that package. If that package has no launch intent, an alert is shown instead.
 */
using Android.App;
using Android.Content;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Utilities;
using MvvmCross;

namespace BravoLia.Runner.Android.Specific
{
    public class AndroidLaunchExternalApp : ILaunchExternalApp
    {
        public void WhatsappSendMessage(string message)
        {
            const string uri = "com.whatsapp";
            Intent share = new Intent();
            share.SetAction(Intent.ActionSend);
            share.PutExtra(Intent.ExtraText, message);
            share.SetType("text/plain");
            share.SetPackage(uri);

            // A null launch intent means the package is not installed, so no share intent is
            // started in that case.
            if (getCurrentActivity().PackageManager.GetLaunchIntentForPackage(uri) != null)
            {
                getCurrentActivity().StartActivity(share);
            }
            else
            {
                AlertDialog alertDialog = new AlertDialog.Builder(getCurrentActivity()).Create();
                alertDialog.SetTitle("Whatapp Launcher");
                alertDialog.SetMessage("Whatsapp not installed, unable to continue.");
                // The button has no action beyond closing the dialog.
                alertDialog.SetButton("OK", delegate
                {
                    return;
                });
                alertDialog.Show();
            }
        }

        /// <summary>
        /// Returns null when the MvvmCross service or its top activity is missing.
        /// </summary>
        global::Android.App.Activity getCurrentActivity()
        {
            return Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>()?.Activity;
        }
    }
}
