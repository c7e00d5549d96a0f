// Stand-in for Xamarin.Facebook (core), Xamarin.Facebook.Login and its login button: a tap on the button logs in as the
// SDK does without the Facebook app, through Facebook's web login dialog, here the server stand-in's (the Facebook base
// that BRAVOLIA_FACEBOOK_URL names, loopback only). Its answer comes back as the activity's result, which the callback
// manager hands to the registered callback: a success with the signed-in account's token as the current access token,
// or a cancel when nobody is signed in at Facebook.
using System;
using System.Collections.Generic;
using System.Web;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Webkit;
using Android.Widget;

namespace Xamarin.Facebook
{
    public static class FacebookSdk
    {
        public static void SdkInitialize(Context applicationContext) { }
    }

    public class FacebookException : Exception
    {
    }

    public interface IFacebookCallback
    {
        void OnCancel();
        void OnError(FacebookException error);
        void OnSuccess(Java.Lang.Object result);
    }

    public class AccessToken : Java.Lang.Object
    {
        internal AccessToken(string token) { Token = token; }

        /// <summary>The token of the last login, until LogOut.</summary>
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string Token { get; }
    }

    public interface ICallbackManager
    {
        bool OnActivityResult(int requestCode, int resultCode, Intent data);
    }

    public static class CallbackManagerFactory
    {
        public static ICallbackManager Create() => new Login.LoginCallbackManager();
    }
}

namespace Xamarin.Facebook.Login
{
    public class LoginResult : Java.Lang.Object
    {
    }

    internal class LoginCallbackManager : ICallbackManager
    {
        internal List<IFacebookCallback> Callbacks { get; } = new List<IFacebookCallback>();

        public bool OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            if (requestCode != LoginManager.RequestCode)
                return false;
            string token = resultCode == (int)Result.Ok ? data?.GetStringExtra(LoginManager.TokenExtra) : null;
            if (token != null)
                AccessToken.CurrentAccessToken = new AccessToken(token);
            Callbacks.ForEach(c => { if (token == null) c.OnCancel(); else c.OnSuccess(new LoginResult()); });
            return Callbacks.Count > 0;
        }
    }

    public class LoginManager
    {
        /// <summary>The request code of a login's activity result (the SDK's 0xface).</summary>
        internal const int RequestCode = 64206;
        internal const string TokenExtra = "access_token";
        const string RedirectUri = "fbconnect://success";

        public static LoginManager Instance { get; } = new LoginManager();

        public void RegisterCallback(ICallbackManager callbackManager, IFacebookCallback callback) =>
            ((LoginCallbackManager)callbackManager).Callbacks.Add(callback);

        public void LogOut() => AccessToken.CurrentAccessToken = null;

        /// <summary>
        /// Opens Facebook's login dialog in a web view; where it ends (the SDK's redirect address, with the token in
        /// its fragment) comes back to the activity as the login's result.
        /// </summary>
        internal void LogIn(Activity activity)
        {
            string facebook = Environment.GetEnvironmentVariable("BRAVOLIA_FACEBOOK_URL")?.TrimEnd('/') ?? "https://m.facebook.com";
            var dialog = new WebView(activity);
            dialog.SetWebViewClient(new LoginDialogClient(activity));
            dialog.LoadUrl(facebook + "/v2.2/dialog/oauth?response_type=token&redirect_uri=" + Uri.EscapeDataString(RedirectUri));
        }

        class LoginDialogClient : WebViewClient
        {
            readonly Activity activity;

            public LoginDialogClient(Activity activity) { this.activity = activity; }

            public override void OnPageFinished(WebView view, string url)
            {
                string token = url.StartsWith(RedirectUri) ? HttpUtility.ParseQueryString(new Uri(url).Fragment.TrimStart('#'))["access_token"] : null;
                var data = new Intent();
                if (token != null)
                    data.PutExtra(TokenExtra, token);
                activity.RunOnUiThread(() => activity.PerformActivityResult(RequestCode, token == null ? Result.Canceled : Result.Ok, data));
            }
        }
    }
}

namespace Xamarin.Facebook.Login.Widget
{
    /// <summary>Facebook's login button: a tap starts a login for the activity that shows it.</summary>
    [Register("com/facebook/login/widget/LoginButton")]
    public class LoginButton : Button
    {
        public LoginButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Click += (sender, e) => LoginManager.Instance.LogIn((Activity)Context);
        }
    }
}
