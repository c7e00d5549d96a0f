// Stand-in for Xamarin.Forms.Platform.Android.PageExtensions: a Forms page hosted in an AndroidX fragment.
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
    public static class PageExtensions
    {
        public static AndroidX.Fragment.App.Fragment CreateSupportFragment(this ContentPage view, Context context) => new PageFragment(view);
    }
}
