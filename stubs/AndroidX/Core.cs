// Stand-in for AndroidX.Core (Xamarin.AndroidX.Core): ContextCompat and ActivityCompat forward to the context and
// the activity; HtmlCompat gives the text of an HTML string (tags dropped, entities decoded).
using System.Net;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);

        public static int GetColor(Context context, int id) => context.GetColor(id);
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);
    }
}

namespace AndroidX.Core.Text
{
    public static class HtmlCompat
    {
        public static Java.Lang.ICharSequence FromHtml(string source, int flags)
        {
            var text = Regex.Replace(source ?? string.Empty, "<br\\s*/?>|</p>", "\n", RegexOptions.IgnoreCase);
            return new Java.Lang.String(WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", string.Empty)));
        }
    }
}

namespace AndroidX.Lifecycle
{
    // Named only in a using line.
    internal static class UsingOnly
    {
    }
}
