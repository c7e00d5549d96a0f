// Stand-in for Xamarin.Forms.Forms of Xamarin.Forms.Platform.Android: Init starts the headless platform in place
// of the Android one.
using Android.Content;
using Android.OS;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle) => Headless.HeadlessPlatform.Init();
    }
}
