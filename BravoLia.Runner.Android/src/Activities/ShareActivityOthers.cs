/*
 * Shows information about sharing with other services as formatted text. The view model's
 * provider-changed event rewrites two text views from HTML held in the view model. The toolbar
 * title is localized and set again on each OnResume.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Text;
using BravoLia.Runner.Commons.ViewModels;
using System.Globalization;

namespace BravoLia.Runner.Android.Activities
{
    [Activity(Label = "shareactivityothers", Theme = "@style/AppTheme", LaunchMode = LaunchMode.SingleTop, Name = "bravoLia.Runner.Android.Activities.ShareActivityOthers")]
    public class ShareActivityOthers : BaseActivity<ShareFitnessActivityOthersViewModel>
    {
        protected override void OnCreate(global::Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout._shareactivityother);

            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.Toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowHomeEnabled(true);
            // The handler is attached after the toolbar is set up. Any provider change raised
            // before this line is not reflected until the next one.
            ViewModel.OnProviderChanged += ViewModel_OnProviderChanged;
        }

        protected override void OnResume()
        {
            base.OnResume();
            SetToolBar();
        }

        /// <summary>
        /// Both texts are reparsed on every change. The text views keep whatever the layout shows
        /// until the first event.
        /// </summary>
        private void ViewModel_OnProviderChanged()
        {
            // FromHtml turns the provider HTML into styled spans. No movement method is set here,
            // so links in this text are not tappable.
            FindViewById<TextView>(Resource.Id.ShareOtherServiceActivityTextView1).SetText(HtmlCompat.FromHtml(ViewModel.ProviderText1, 63), TextView.BufferType.Spannable);
            FindViewById<TextView>(Resource.Id.ShareOtherServiceActivityTextView2).SetText(HtmlCompat.FromHtml(ViewModel.ProviderText2, 63), TextView.BufferType.Spannable);
        }

        private void SetToolBar()
        {
            // The string is lowercased before ToTitleCase, because all-uppercase words would
            // otherwise stay uppercase.
            SupportActionBar.Title = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(ViewModel.TextSource.GetText("SharingGrid_share").ToLower());
            SupportActionBar.Subtitle = string.Empty;
            FindViewById(Resource.Id.Toolbar_Player).Visibility = ViewStates.Gone;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case global::Android.Resource.Id.Home:
                    // Up behaves like back.
                    OnBackPressed();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
