/*
 * Hosts the screen for choosing an activity type, and sets its toolbar title again on each resume.
 * The back key and the toolbar up button both only execute the view model's SaveCommand. The
 * activity never calls the base back handling, so leaving the screen depends on what that command
 * does.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using BravoLia.Runner.Commons.ViewModels.Settings;
using System;
using System.Globalization;

namespace BravoLia.Runner.Android.Activities
{
    [Activity(Label = "editactivity", Name = "bravoLia.Runner.Android.Activities.SelectActivityEdit", LaunchMode = LaunchMode.SingleInstance)]    
    public class SelectActivityEdit : BaseFragmentActivityWithTelemetry<SelectActivityEditViewModel>
    {
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.selectActivityEditView);

			// Initialize the toolbar
			AndroidX.AppCompat.Widget.Toolbar toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
			SetSupportActionBar(toolbar);
			SupportActionBar.SetDisplayHomeAsUpEnabled(true); // Set up an up button
			SupportActionBar.SetDisplayShowHomeEnabled(true);
		}

		protected override void OnResume()
		{
			base.OnResume();

			SetToolBar();
		}


		public override void OnBackPressed()
		{
			// Replaces the default back behaviour entirely; base.OnBackPressed is never called.
			ViewModel.SaveCommand.Execute();
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId == global::Android.Resource.Id.Home)
			{

				OnBackPressed();
				return true;
			}
			return base.OnOptionsItemSelected(item);
		}


		private void SetToolBar()
		{
			// Lowercasing first makes title casing uniform, e.g. 'RUN TYPE' becomes 'Run Type'.
			SupportActionBar.Title = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(this.ViewModel.TextSource.GetText("String_ActivityType").ToLower());
			SupportActionBar.Subtitle = string.Empty;
			TextView textViewDurationInfo = FindViewById<TextView>(Resource.Id.toolbarTextView_DurationInfo);
			// Hides the toolbar's duration label, which this screen does not show.
			textViewDurationInfo.Visibility = ViewStates.Gone;
		}
	}
}
