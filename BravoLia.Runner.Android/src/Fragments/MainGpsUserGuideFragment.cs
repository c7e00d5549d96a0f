/*
 * Fragment shown in MainViewModel's main_gpsuserguide container. It displays the GPS user guide
 * layout and adjusts the host activity's shared toolbar and footer each time it resumes.
 */
using Android.Runtime;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using BravoLia.Runner.Android.Activities;
using BravoLia.Runner.Commons;
using BravoLia.Runner.Commons.Services;
using BravoLia.Runner.Commons.Strava;
using BravoLia.Runner.Commons.ViewModels;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System;
using System.Globalization;

namespace BravoLia.Runner.Android.Fragments
{
  [MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.main_gpsuserguide, popBackStackImmediateFlag: MvxPopBackStack.Inclusive)]
  [Register("bravolia.runner.android.fragments.MainGpsUserGuideFragment")]
  public class MainGpsUserGuideFragment : TelemetryBaseFragment<MainGpsUserGuideViewModel>
  {
    protected override int FragmentId
    {
      get { return Resource.Layout.fragment_main_gpsuserguide; }
    }

    public override void OnResume()
    {
      base.OnResume();

      SetToolBar();
    }

    private void SetToolBar()
    {
      var toolBar = ((global::Android.App.Activity)Activity).FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
      // The localized "Title" text is lowercased and then title-cased, so "GPS USER GUIDE" becomes
      // "Gps User Guide". The subtitle is then cleared and the footer hidden, which requires the
      // host to be a MainActivity.
      toolBar.Title = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(ViewModel.TextSource.GetText("Title").ToLower());
      toolBar.Subtitle = string.Empty;
      ((MainActivity)Activity).FindViewById(Resource.Id.footer).Visibility = global::Android.Views.ViewStates.Gone;
    }
  }
}
