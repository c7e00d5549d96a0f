// Stand-in for MvvmCross.Plugin.WebBrowser's Android part (not served here): a page opens in the browser through
// a view intent, started from the activity in front. Own code, written from the callers (008's view models).
using Android.Content;
using MvvmCross.Plugin.WebBrowser;

namespace MvvmCross.Platforms.Android.WebBrowser
{
    internal class MvxAndroidWebBrowserTask : IMvxWebBrowserTask
    {
        public void ShowWebPage(string url)
        {
            MvxAndroidCurrentTopActivity.Instance.Activity.StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(url)));
        }
    }
}
