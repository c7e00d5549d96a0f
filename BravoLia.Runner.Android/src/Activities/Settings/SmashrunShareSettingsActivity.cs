/*
 * Shows the settings screen for sharing to Smashrun, backed by ShareSmashrunSettingsViewModel.
 * OnCreate inflates the layout and installs the top toolbar as the support action bar. Each resume
 * sets the title from the view model's text source, clears the subtitle and hides the toolbar's
 * icons area. The up arrow is routed to the normal back behaviour.
 */
using System.Globalization;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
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
    /// <summary>
    /// SingleTop means a launch while this screen is already on top reuses it instead of adding
    /// another instance.
    /// </summary>
    [Activity(
        Label = "sharesmashrun",
        Theme = "@style/AppTheme",
        LaunchMode = LaunchMode.SingleTop,
        Name = "bravoLia.Runner.Android.Activities.Settings.SmashrunShareSettingsActivity")]
    public class SmashrunShareSettingsActivity : BaseActivity<ShareSmashrunSettingsViewModel>
    {
        /// <summary>
        /// OnCreate Method
        /// </summary>
        /// <param name="bundle">bundle</param>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // FindViewById below only searches the layout inflated by this call, so it must come
            // first.
            SetContentView(Resource.Layout.SmashrunShareSettingsScreen);

            Toolbar toolbar = this.FindViewById<Toolbar>(Resource.Id.toolbarTop);
            // Once set here, SupportActionBar refers to this toolbar; the next two calls and
            // SetToolBar need that.
            this.SetSupportActionBar(toolbar);
            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            this.SupportActionBar.SetDisplayShowHomeEnabled(true);
        }

        /// <summary>
        /// On Resume Method
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            this.SetToolBar();

        }

        /// <summary>
        /// Options Item Selected
        /// </summary>
        /// <param name="item">item</param>
        /// <returns>Bool</returns>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Home is the id of the up arrow; it is handled as back, and returning true stops
            // further processing.
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                this.OnBackPressed();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Set Activity Toolbar
        /// </summary>
        private void SetToolBar()
        {
            // Lowering first is needed because ToTitleCase leaves all-caps words alone: "ABC DEF"
            // stays, "abc def" becomes "Abc Def".
            this.SupportActionBar.Title = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(this.ViewModel.TextSource.GetText("String_Smashrun").ToLower());
            this.SupportActionBar.Subtitle = string.Empty;
            this.FindViewById(Resource.Id.iconsLayout).Visibility = ViewStates.Gone;
        }
    }
}
