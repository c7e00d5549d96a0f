// Stand-in for Material Components (Xamarin.Google.Android.Material): the tab layout, which keeps the pager it
// follows and a tab for each of its pages, the bottom sheet dialog with its content view, the navigation view, the
// floating action button and the snackbar type.
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.Tabs
{
    public class TabLayout : HorizontalScrollView
    {
        readonly List<Tab> _tabs = new List<Tab>();

        public TabLayout(Context context) : base(context) { }
        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public AndroidX.ViewPager.Widget.ViewPager ViewPager { get; private set; }
        public int TabCount => _tabs.Count;

        public Tab GetTabAt(int index) => _tabs[index];

        public void SetupWithViewPager(AndroidX.ViewPager.Widget.ViewPager viewPager, bool autoRefresh)
        {
            ViewPager = viewPager;
            _tabs.Clear();
            for (int position = 0; viewPager?.Adapter != null && position < viewPager.Adapter.Count; position++)
                _tabs.Add(new Tab(viewPager.Adapter.GetPageTitleFormatted(position)?.ToString()));
        }

        public class Tab : Java.Lang.Object
        {
            internal Tab(string text) { Text = text; }

            public string Text { get; }
        }
    }
}

namespace Google.Android.Material.BottomSheet
{
    public class BottomSheetDialog : global::Android.App.Dialog
    {
        public BottomSheetDialog(Context context) : base(context) { }

        public View ContentView { get; private set; }

        public void SetContentView(View view) => ContentView = view;
    }
}

namespace Google.Android.Material.Navigation
{
    public class NavigationView : FrameLayout
    {
        public NavigationView(Context context) : base(context) { }
        public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Google.Android.Material.FloatingActionButton
{
    public class FloatingActionButton : ImageView
    {
        public FloatingActionButton(Context context) : base(context) { }
        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Google.Android.Material.Snackbar
{
    // Named only in a using alias.
    public class Snackbar : Java.Lang.Object
    {
    }
}

namespace Google.Android.Material.TextField
{
    // Named only in a using line.
    internal static class UsingOnly
    {
    }
}
