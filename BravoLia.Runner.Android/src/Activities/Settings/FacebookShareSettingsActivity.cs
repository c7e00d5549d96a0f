/*
 * Connects a Facebook account for the sharing settings. OnCreate builds a callback manager and
 * registers a login callback with the Facebook SDK's LoginManager. The login flow reports back
 * through OnActivityResult, which hands the result to that same manager so it can call the
 * callback. On success the current access token string goes to the view model's ConnectFacebook
 * and the SDK session is logged out; cancel and error leave the screen unchanged. Toolbar title
 * and up navigation work as on the other settings screens.
 */
using System;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using BravoLia.Runner.Commons.ViewModels.Settings;
using Google.Android.Material.FloatingActionButton;
using Xamarin.Facebook;
using Xamarin.Facebook.Login;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace BravoLia.Runner.Android.Activities.Settings
{
    [Activity(
        Label = "sharefb",
        Theme = "@style/AppTheme",
        LaunchMode = LaunchMode.SingleTop,
        Name = "bravoLia.Runner.Android.Activities.Settings.FacebookShareSettingsActivity")]
    public class FacebookShareSettingsActivity : BaseActivity<ShareFacebookSettingsViewModel>
    {
        /// <summary>
        /// One manager per activity instance, shared by RegisterCallback and OnActivityResult; both
        /// must use this same object for a result to reach the callback.
        /// </summary>
        private ICallbackManager callbackManager;

        protected override void OnCreate(Bundle bundle)
        {
            this.callbackManager = CallbackManagerFactory.Create();

            FbFacebookCallback<LoginResult> loginCallback = new FbFacebookCallback<LoginResult>
            {
                HandleSuccess = loginResult =>
                {
                    // Reads the SDK's current token rather than the loginResult argument; this
                    // must come before LogOut below, which clears the current token.
                    string accessToken = AccessToken.CurrentAccessToken.Token;
                    this.ViewModel.ConnectFacebook(accessToken, null);
                    LoginManager.Instance.LogOut();
                },
                HandleCancel = () =>
                {
                },
                HandleError = loginError =>
                {
                }
            };

            // Registered before base.OnCreate; the handlers touch ViewModel only later, when a
            // login result is delivered.
            LoginManager.Instance.RegisterCallback(this.callbackManager, loginCallback);

            base.OnCreate(bundle);
            SetContentView(Resource.Layout.FacebookShareSettingsScreen);

            Toolbar toolbar = this.FindViewById<Toolbar>(Resource.Id.toolbarTop);
            this.SetSupportActionBar(toolbar);
            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            this.SupportActionBar.SetDisplayShowHomeEnabled(true);
        }

        /// <summary>
        /// On Resume Method
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            this.SetToolBar();

        }

        /// <summary>
        /// Options Item Selected
        /// </summary>
        /// <param name="item">item</param>
        /// <returns>Bool</returns>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                this.OnBackPressed();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Set Activity Toolbar
        /// </summary>
        private void SetToolBar()
        {
            // Lowered first because ToTitleCase keeps all-caps words unchanged: "ABC DEF" stays,
            // "abc def" becomes "Abc Def".
            this.SupportActionBar.Title = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(this.ViewModel.TextSource.GetText("String_SocialNetworkFacebook").ToLower());
            this.SupportActionBar.Subtitle = string.Empty;
            this.FindViewById(Resource.Id.iconsLayout).Visibility = ViewStates.Gone;
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // This forwarding is what drives the login callback: without it OnSuccess, OnCancel
            // and OnError are never called.
            this.callbackManager.OnActivityResult(requestCode, (int)resultCode, data);
            base.OnActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Adapts the Java IFacebookCallback interface to C# delegates; deriving from
        /// Java.Lang.Object lets the SDK hold it as a Java object.
        /// </summary>
        private class FbFacebookCallback<TResult> : Java.Lang.Object, IFacebookCallback where TResult : Java.Lang.Object
        {
            public Action HandleCancel { get; set; }

            public Action<FacebookException> HandleError { get; set; }

            public Action<TResult> HandleSuccess { get; set; }

            public void OnCancel()
            {
                HandleCancel?.Invoke();
            }

            public void OnError(FacebookException error)
            {
                HandleError?.Invoke(error);
            }

            public void OnSuccess(Java.Lang.Object result)
            {
                // The SDK hands over a plain Java.Lang.Object; JavaCast converts it to TResult,
                // here LoginResult. Handlers left unset are skipped by the ?. calls.
                HandleSuccess?.Invoke(result.JavaCast<TResult>());
            }
        }
    }
}
