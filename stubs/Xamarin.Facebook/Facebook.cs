// Stand-in for Xamarin.Facebook (core) and Xamarin.Facebook.Login: nobody is signed in to Facebook here, so there is
// no access token, and a login that comes back through OnActivityResult answers its callback with a cancel.
using System;
using System.Collections.Generic;
using Android.Content;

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
        public static AccessToken CurrentAccessToken => null;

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
            Callbacks.ForEach(c => c.OnCancel());
            return Callbacks.Count > 0;
        }
    }

    public class LoginManager
    {
        public static LoginManager Instance { get; } = new LoginManager();

        public void RegisterCallback(ICallbackManager callbackManager, IFacebookCallback callback) =>
            ((LoginCallbackManager)callbackManager).Callbacks.Add(callback);

        public void LogOut() { }
    }
}
