// Stand-in for AndroidX.Fragment and AndroidX.AppCompat: activities and fragments whose lifecycle a host drives.
using System;
using Android.OS;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public class Fragment : Java.Lang.Object
    {
        public Fragment() { }
        public Fragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }
        public FragmentActivity Activity { get; internal set; }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnResume() { }
        public virtual void OnDestroy() { }
    }

    public class FragmentActivity : Android.App.Activity
    {
        public virtual FragmentManager SupportFragmentManager { get; } = new FragmentManager();
    }

    public class FragmentManager : Java.Lang.Object
    {
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
    }
}
