// Stand-in for AndroidX.AppCompat (Xamarin.AndroidX.AppCompat): the AppCompat activity with its support action bar,
// which writes its title and subtitle to the toolbar it was given, and the toolbar.
using Android.Content;
using Android.Util;
using Android.Views;

namespace AndroidX.AppCompat.App
{
    using AndroidX.AppCompat.Widget;

    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        public ActionBar SupportActionBar { get; private set; }

        public void SetSupportActionBar(Toolbar toolbar) => SupportActionBar = toolbar == null ? null : new ActionBar(toolbar);
    }

    public class ActionBar : Java.Lang.Object
    {
        readonly Toolbar _toolbar;

        internal ActionBar(Toolbar toolbar) { _toolbar = toolbar; }

        public bool HomeAsUp { get; private set; }
        public bool ShowHome { get; private set; }

        public string Title { get => _toolbar.Title; set => _toolbar.Title = value; }
        public string Subtitle { get => _toolbar.Subtitle; set => _toolbar.Subtitle = value; }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => HomeAsUp = showHomeAsUp;
        public void SetDisplayShowHomeEnabled(bool showHome) => ShowHome = showHome;
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string Title { get; set; }
        public string Subtitle { get; set; }
    }

    // Named only in a using alias.
    public class PopupMenu : Java.Lang.Object
    {
    }
}
