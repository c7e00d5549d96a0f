using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;
using BravoLia.Runner.Commons.ViewModels;

namespace BravoLia.Runner.Android.Activities
{
    /// <summary>
    /// The main shell: toolbar, side drawer and the frames the main pages are shown in
    /// (content_frame, menu_frame, main_gpsuserguide).
    /// </summary>
    [Activity(Label = "main", Theme = "@style/AppTheme", LaunchMode = LaunchMode.SingleTop, Name = "bravoLia.Runner.Android.Activities.MainActivity")]
    public class MainActivity : BaseActivity<MainViewModel>
    {
        /// <summary>
        /// Public so the menu fragment can close the drawer once an item is picked.
        /// </summary>
        public DrawerLayout _drawerLayout;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_main);

            AndroidX.AppCompat.Widget.Toolbar toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true); // the up button opens the drawer

            _drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);

            // The menu is put into its frame once; after a recreation the fragment manager
            // restores it. The pages come through navigation.
            if (bundle == null)
            {
                ViewModel.ShowMenu();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                _drawerLayout.OpenDrawer(GravityCompat.Start);
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
