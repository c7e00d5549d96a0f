/*
 * Runs a browser sign-in in a WebView activity and returns the URL where it ended.
 * AuthenticateAsync replaces the shared static TaskCompletionSource and starts
 * WebAuthenticatorActivity with the start and end URLs as intent extras. That activity clears
 * cookies and loads the start URL. Its view client watches each finished page, and the first one
 * whose URL starts with the end URL closes the activity and completes the task with that full URL.
 * Pressing back completes it with an empty string instead. Because the source is static, a second
 * call before the first finishes replaces it, and the first task is never completed.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Webkit;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Utilities;
using MvvmCross;

namespace BravoLia.Runner.Android.Specific
{
    public class WebAuthenticationBroker : IWebAuthenticationBroker
    {
        /// <summary>
        /// Shared by the broker and both nested classes, and overwritten on each AuthenticateAsync
        /// call.
        /// </summary>
        public static TaskCompletionSource<string> taskCompletionSource;

        public Task<string> AuthenticateAsync(Uri startUri, Uri endUri)
        {
            taskCompletionSource = new TaskCompletionSource<string>();
            global::Android.App.Activity currentActivity =
                Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>().Activity;
            Intent intent = new Intent(currentActivity, typeof(WebAuthenticatorActivity));
            // The URIs travel as absolute strings under the "start" and "end" keys, which OnCreate
            // reads back.
            intent.PutExtra("start", startUri.AbsoluteUri);
            intent.PutExtra("end", endUri.AbsoluteUri);
            currentActivity.StartActivity(intent);


            return taskCompletionSource.Task;
        }

        [Activity(Label = "WebAuthenticatorActivity", LaunchMode = global::Android.Content.PM.LaunchMode.SingleTop, Name = "bravoLia.Runner.Android.Specific.WebAuthenticatorActivity")]
        protected class WebAuthenticatorActivity : Activity
        {
            protected override void OnCreate(Bundle savedInstanceState)
            {
                base.OnCreate(savedInstanceState);

                WebAuthenticationViewClient webAuthenticationViewClient =
                    new WebAuthenticationViewClient();

                webAuthenticationViewClient.EndUrl = Intent.GetStringExtra("end");
                webAuthenticationViewClient.activity = this;

                // All cookies are removed before loading, so a session from an earlier sign-in
                // does not carry into this one.
                CookieSyncManager cookieSyncManager = CookieSyncManager.CreateInstance(this);
                CookieManager.Instance.RemoveAllCookie();

                WebView webView = new WebView(this);
                WebSettings webSettings = webView.Settings;
                // Form data and passwords typed on the sign-in page are not stored by the WebView.
                webSettings.SaveFormData = false;
                webSettings.SavePassword = false;

                webView.SetWebViewClient(webAuthenticationViewClient);

                webView.Settings.JavaScriptEnabled = true;

                SetContentView(webView);

                string url = Intent.GetStringExtra("start");
                PrinovoLogger<WebAuthenticationBroker>.Trace("WebAuthenticationViewClient: " + url);
                webView.LoadUrl(url);
            }
            public override void OnBackPressed()
            {
                base.OnBackPressed();
                // An empty string is the result when the user leaves with back. TrySetResult
                // ignores this if the end URL already completed the task.
                taskCompletionSource.TrySetResult("");
            }
        }

        protected class WebAuthenticationViewClient : WebViewClient
        {
            public string EndUrl { get; set; }
            public Activity activity { get; set; }

            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
                PrinovoLogger<WebAuthenticationBroker>.Trace("WebAuthenticationViewClient: PageFinished " + url);
                // This is a prefix match, so the end URL followed by a query string still matches.
                // The full URL, query included, becomes the result.
                if (url.StartsWith(EndUrl))
                {
                    PrinovoLogger<WebAuthenticationBroker>.Trace("WebAuthenticationViewClient: Done");
                    activity.Finish();
                    taskCompletionSource.TrySetResult(url);
                }
            }
        }
    }


}
