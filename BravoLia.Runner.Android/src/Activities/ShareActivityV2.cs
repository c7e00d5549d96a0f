/*
 * Shows the share screen by embedding a Xamarin.Forms page in a native Android activity. On
 * creation it sets up the toolbar and binds a new ShareFitnessActivity2View to this activity's
 * view model. It then turns that view into a support fragment and places it in the sharing frame.
 * The title is localized again on each resume, and the up button falls back to ordinary back
 * navigation.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using BravoLia.Runner.Commons.ViewModels;
using BravoLia.Runner.Commons.Views;
using System;
using System.Globalization;
using Xamarin.Forms.Platform.Android;

namespace BravoLia.Runner.Android.Activities
{
    [Activity(Label = "shareactivity", Name = "bravoLia.Runner.Android.Activities.ShareActivityV2", LaunchMode = LaunchMode.SingleInstance, Theme = "@style/AppTheme")]
	public class ShareActivityV2 : BaseActivity<ShareFitnessActivityViewModelV2>
	{
		public ShareActivityV2()
		{
		}

		protected override void OnResume()
		{
			base.OnResume();
			SetToolBar();
		}

		protected override void OnCreate(global::Android.OS.Bundle bundle)
		{
			base.OnCreate(bundle);			

			SetContentView(Resource.Layout.shareActivityPage);
			

			// Initialize the toolbar
			Toolbar toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
			SetSupportActionBar(toolbar);
			SupportActionBar.SetDisplayHomeAsUpEnabled(true); // Set up an up button
			SupportActionBar.SetDisplayShowHomeEnabled(true);

			var app = new Commons.App();

			AndroidX.Fragment.App.Fragment fragment;
			var view = new ShareFitnessActivity2View();
			// Binding the Forms view to this activity's view model gives the embedded page and the
			// native toolbar the same state.
			view.BindingContext = ViewModel;

			fragment = view.CreateSupportFragment(this);

			// Replace swaps out whatever the frame holds, so a recreated activity shows only this
			// fragment there.
			SupportFragmentManager.BeginTransaction().Replace(Resource.Id.frame_sharing_graphic, fragment).Commit();
			
		}

		private void SetToolBar()
		{
			// Lowercasing before title casing gives a uniform title whatever the casing of the
			// localized text.
			SupportActionBar.Title = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(ViewModel.TextSource.GetText("SharingGrid_share").ToLower());
			SupportActionBar.Subtitle = string.Empty;
			var textViewDurationInfo = FindViewById<global::Android.Widget.TextView>(Resource.Id.toolbarTextView_DurationInfo);
			textViewDurationInfo.Visibility = global::Android.Views.ViewStates.Gone;
		}


		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId == global::Android.Resource.Id.Home)
			{
				// There is no back override here, so the up button performs the standard back
				// navigation.
				OnBackPressed();
				return true;
			}
			return base.OnOptionsItemSelected(item);
		}
	}
}
