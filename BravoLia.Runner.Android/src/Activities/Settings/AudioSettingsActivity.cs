/*
 * Shows the audio cue settings screen for AudioSettingsViewModel. OnCreate inflates the layout and
 * installs the top toolbar as the support action bar. OnResume titles that bar from the view
 * model's text source, and a tap on the toolbar's up arrow is handled as a normal back press.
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
        Label = "user",
        Theme = "@style/AppTheme",
        LaunchMode = LaunchMode.SingleTop,
        Name = "bravoLia.Runner.Android.Activities.Settings.AudioSettingsActivity")]
    public class AudioSettingsActivity : BaseActivity<AudioSettingsViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The layout must be set before FindViewById, which searches only the inflated
            // content.
            this.SetContentView(Resource.Layout.AudioSettingsScreen);
            Toolbar toolbar = this.FindViewById<Toolbar>(Resource.Id.toolbarTop);
            // SupportActionBar reflects this toolbar only after this call, so the two lines below
            // and SetToolBar depend on it.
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
            // The up arrow reports the platform id Home; treating it as back and returning true
            // marks the item as handled.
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
            // Lowering first matters because ToTitleCase keeps all-caps words as they are: "ABC
            // DEF" would stay unchanged, while "abc def" becomes "Abc Def".
            this.SupportActionBar.Title = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(this.ViewModel.TextSource.GetText("String_AudioCues").ToLower());
            this.SupportActionBar.Subtitle = string.Empty;
            this.FindViewById(Resource.Id.iconsLayout).Visibility = ViewStates.Gone;
        }
    }
}
