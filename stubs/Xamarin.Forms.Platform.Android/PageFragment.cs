// Stand-in for the fragment that Xamarin.Forms.Platform.Android's CreateSupportFragment returns: it keeps the page
// and gives a view to stand for the rendered page; nothing is drawn.
using Android.OS;
using Android.Views;
using Android.Widget;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    public class PageFragment : AndroidX.Fragment.App.Fragment
    {
        public PageFragment(Page page) { Page = page; }

        public Page Page { get; }

        public override AView OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => new FrameLayout(Context);
    }
}
