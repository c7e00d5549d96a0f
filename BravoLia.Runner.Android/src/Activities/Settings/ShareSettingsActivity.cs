/*
 * Shows the overview screen of sharing settings for ShareSettingsViewModel. OnCreate inflates the
 * layout and installs the top toolbar as the support action bar. Unlike the single-service
 * screens, OnResume first calls the view model's Init and then sets the toolbar title, so both run
 * each time the screen comes back to the foreground. The up arrow is handled as back.
 */
using System.Globalization;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using BravoLia.Runner.Commons.ViewModels.Settings;
using BravoLia.Runner.Commons.Views.Interfaces.Settings;
using Google.Android.Material.FloatingActionButton;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace BravoLia.Runner.Android.Activities.Settings
{
    [Activity(
        Label = "share",
        Theme = "@style/AppTheme",
        LaunchMode = LaunchMode.SingleTop,
        Name = "bravoLia.Runner.Android.Activities.Settings.ShareSettingsActivity")]
    public class ShareSettingsActivity : BaseActivity<ShareSettingsViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // FindViewById below can only find toolbarTop after this layout is inflated.
            this.SetContentView(Resource.Layout.ShareSettingsScreen);
            Toolbar toolbar = this.FindViewById<Toolbar>(Resource.Id.toolbarTop);
            // SupportActionBar reflects this toolbar only after this call; the lines below and
            // SetToolBar depend on it.
            this.SetSupportActionBar(toolbar);
            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            this.SupportActionBar.SetDisplayShowHomeEnabled(true);
        }

        /// <summary>
        /// Options Item Selected
        /// </summary>
        /// <param name="item">item</param>
        /// <returns>Bool</returns>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Home is the up arrow's platform id; it becomes a back press, and true marks it
            // handled.
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                this.OnBackPressed();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        protected override void OnResume()
        {
            // Init runs on every resume, before base.OnResume, not once in OnCreate, so returning
            // here from another screen runs it again.
            this.ViewModel.Init();
            base.OnResume();
            this.SetToolBar();
        }

        /// <summary>
        /// Set Activity Toolbar
        /// </summary>
        private void SetToolBar()
        {
            // ToTitleCase keeps all-caps words unchanged, hence the lowering: "ABC DEF" becomes
            // "abc def", then "Abc Def".
            this.SupportActionBar.Title = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(this.ViewModel.TextSource.GetText("String_Sharing").ToLower());
            this.SupportActionBar.Subtitle = string.Empty;
            this.FindViewById(Resource.Id.iconsLayout).Visibility = ViewStates.Gone;
        }
    }
}
