// Stand-in for Xamarin.Facebook.Share (.Model, .Widget): the content builders keep the values set on them; the share
// dialog shows only while the Facebook app (com.facebook.katana) is in the device hook's installed packages, and keeps
// what it was asked to show.
using System.Collections.Generic;
using Android.App;

namespace Xamarin.Facebook.Share.Model
{
    public abstract class ShareContent : Java.Lang.Object
    {
    }

    public class ShareHashtag : Java.Lang.Object
    {
        public string Hashtag { get; private set; }

        public class Builder : Java.Lang.Object
        {
            private readonly ShareHashtag _hashtag = new ShareHashtag();

            public Builder SetHashtag(string hashtag) { _hashtag.Hashtag = hashtag; return this; }
            /// <summary>
            /// Build hands back the builder's single instance, so a setter called after Build still
            /// changes the built object; the SDK's build makes a new, unchangeable object instead.
            /// </summary>
            public ShareHashtag Build() => _hashtag;
        }
    }

    public class ShareLinkContent : ShareContent
    {
        public Android.Net.Uri ContentUrl { get; private set; }
        public ShareHashtag ShareHashtag { get; private set; }

        public class Builder : Java.Lang.Object
        {
            private readonly ShareLinkContent _content = new ShareLinkContent();

            public Builder SetContentUrl(Android.Net.Uri contentUrl) { _content.ContentUrl = contentUrl; return this; }
            public Builder SetShareHashtag(ShareHashtag shareHashtag) { _content.ShareHashtag = shareHashtag; return this; }
            public ShareLinkContent Build() => _content;
        }
    }

    public class ShareOpenGraphObject : Java.Lang.Object
    {
        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

        public class Builder : Java.Lang.Object
        {
            private readonly ShareOpenGraphObject _object = new ShareOpenGraphObject();

            public Builder PutString(string key, string value) { _object.Values[key] = value; return this; }
            public Builder PutInt(string key, int value) { _object.Values[key] = value; return this; }
            public Builder PutDouble(string key, double value) { _object.Values[key] = value; return this; }
            public ShareOpenGraphObject Build() => _object;
        }
    }

    public class ShareOpenGraphAction : Java.Lang.Object
    {
        public string ActionType { get; private set; }
        public Dictionary<string, ShareOpenGraphObject> Objects { get; } = new Dictionary<string, ShareOpenGraphObject>();

        public class Builder : Java.Lang.Object
        {
            private readonly ShareOpenGraphAction _action = new ShareOpenGraphAction();

            public Builder SetActionType(string actionType) { _action.ActionType = actionType; return this; }
            public Builder PutObject(string key, ShareOpenGraphObject value) { _action.Objects[key] = value; return this; }
            public ShareOpenGraphAction Build() => _action;
        }
    }

    public class ShareOpenGraphContent : ShareContent
    {
        public string PreviewPropertyName { get; private set; }
        public ShareOpenGraphAction Action { get; private set; }

        public class Builder : Java.Lang.Object
        {
            private readonly ShareOpenGraphContent _content = new ShareOpenGraphContent();

            public Builder SetPreviewPropertyName(string previewPropertyName) { _content.PreviewPropertyName = previewPropertyName; return this; }
            public Builder SetAction(ShareOpenGraphAction action) { _content.Action = action; return this; }
            public ShareOpenGraphContent Build() => _content;
        }
    }
}

namespace Xamarin.Facebook.Share.Widget
{
    using Xamarin.Facebook.Share.Model;

    public class ShareDialog : Java.Lang.Object
    {
        public ShareDialog(Activity activity) { }

        /// <summary>What the app asked the share dialogs to show.</summary>
        public static List<ShareContent> Shown { get; } = new List<ShareContent>();

        public static bool CanShow(Java.Lang.Class contentType) => Android.Host.Device.InstalledPackages.Contains("com.facebook.katana");

        /// <summary>
        /// Nothing opens and no result comes back; the content is only added to Shown, unlike the
        /// SDK, which opens Facebook's share dialog.
        /// </summary>
        public void Show(ShareContent content) => Shown.Add(content);
    }
}
