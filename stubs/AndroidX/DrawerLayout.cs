// Stand-in for AndroidX.DrawerLayout (Xamarin.AndroidX.DrawerLayout): the drawer layout keeps which drawers are
// open; GravityCompat (AndroidX.Core) names the start edge.
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace AndroidX.DrawerLayout.Widget
{
    public class DrawerLayout : ViewGroup
    {
        readonly HashSet<int> _open = new HashSet<int>();

        public DrawerLayout(Context context) : base(context) { }
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public void OpenDrawer(int gravity) => _open.Add(gravity);

        public bool IsDrawerOpen(int drawerGravity) => _open.Contains(drawerGravity);

        public void CloseDrawers() => _open.Clear();
    }
}

namespace AndroidX.Core.View
{
    public static class GravityCompat
    {
        public const int Start = 8388611;
    }
}
