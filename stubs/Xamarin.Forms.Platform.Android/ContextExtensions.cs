// Stand-in for Xamarin.Forms.Platform.Android.ContextExtensions: the activity behind a context and its AndroidX
// fragment manager.
using Android.App;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
    public static class ContextExtensions
    {
        public static Activity GetActivity(this Context context) => context as Activity;

        public static AndroidX.Fragment.App.FragmentManager GetFragmentManager(this Context context) => (context.GetActivity() as AndroidX.Fragment.App.FragmentActivity)?.SupportFragmentManager;
    }
}
