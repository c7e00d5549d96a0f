/*
 * Shows the heart-rate accessory settings screen for AccessoriesSettingsViewModel. OnCreate
 * inflates the layout and makes the top toolbar the support action bar; OnResume sets its title.
 * The up arrow, the back key and OnBackPressed all lead into the OnBackPressed override, so the
 * view model's OnExitCommand runs on each of these exits before the activity finishes.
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
    [Activity(
        Label = "wearablessettings",
        Theme = "@style/AppTheme",
        LaunchMode = LaunchMode.SingleTop,
        Name = "bravoLia.Runner.Android.Activities.Settings.WearablesSettingsActivity")]
    public class WearablesSettingsActivity : BaseActivity<AccessoriesSettingsViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // FindViewById below only finds views in the layout inflated here.
            this.SetContentView(Resource.Layout.WearablesSettingsScreen);
            Toolbar toolbar = this.FindViewById<Toolbar>(Resource.Id.toolbarTop);
            // SupportActionBar refers to this toolbar only after this call; the lines below and
            // SetToolBar need it.
            this.SetSupportActionBar(toolbar);
            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            this.SupportActionBar.SetDisplayShowHomeEnabled(true);
        }

        protected override void OnResume()
        {
            base.OnResume();
            this.SetToolBar();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                // Going through OnBackPressed, not finishing directly, is what makes the up arrow
                // run OnExitCommand too.
                this.OnBackPressed();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // The back key is turned into OnBackPressed and reported as handled with true, so base
            // key handling does not act on it as well.
            if (keyCode == Keycode.Back)
            {
                this.OnBackPressed();
                return true;
            }

            return base.OnKeyDown(keyCode, e);
        }

        public override void OnBackPressed()
        {
            // The exit command runs before base.OnBackPressed finishes the activity, so the view
            // model is told while the screen still exists.
            this.ViewModel.OnExitCommand.Execute();
            base.OnBackPressed();
        }

        /// <summary>
        /// Set Activity Toolbar
        /// </summary>
        private void SetToolBar()
        {
            // ToTitleCase keeps all-caps words as they are, so the text is lowered first: "ABC
            // DEF" becomes "abc def", then "Abc Def".
            this.SupportActionBar.Title = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(this.ViewModel.TextSource.GetText("String_HeartRate").ToLower());
            this.SupportActionBar.Subtitle = string.Empty;
            this.FindViewById(Resource.Id.iconsLayout).Visibility = ViewStates.Gone;
        }
    }
}
