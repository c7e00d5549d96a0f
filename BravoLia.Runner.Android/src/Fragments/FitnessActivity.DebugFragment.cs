/*
 * Android fragment that shows the fitness activity debug layout, backed by a
 * FitnessActivityDebugViewModel. OnCreateView makes sure a view model exists before the base class
 * builds the view, and OnDestroy passes teardown on to the view model after the fragment's own.
 */
using Android.OS;
using Android.Runtime;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Xamarin.Forms;
using BravoLia.Runner.Android.Activities;
using BravoLia.Runner.Commons;
using BravoLia.Runner.Commons.Input;
using BravoLia.Runner.Commons.Strava;
using BravoLia.Runner.Commons.ViewModels;
using Android.Views;
using BravoLia.Commons.Input;
using BravoLia.Runner.Android.Adapters;
using MvvmCross.Commands;
using Plugin.Media.Utils;
using BravoLia.Commons;
using Android.App;
using AndroidX.Fragment.App;
using BravoLia.Commons.Helpers;
using BravoLia.Runner.Android.Helpers;
using BravoLia.Runner.Android.Specific;
using BravoLia.Runner.Android.Services.Handlers;

namespace BravoLia.Runner.Android.Fragments
{
  [Register("bravolia.runner.android.fragments.FitnessActivityDebugFragment")]
  public class FitnessActivityDebugFragment : BaseFragment<FitnessActivityDebugViewModel>
  {
    protected override int FragmentId
    {
      get { return Resource.Layout.fragment_fitness_activity_debug; }
    }

    public override global::Android.Views.View OnCreateView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup container, Bundle savedInstanceState)
    {
      // A view model is created here when none was supplied, so both the base class and the later
      // OnDestroy call have one to work with.
      if (this.ViewModel == null)
      {
        this.ViewModel = new FitnessActivityDebugViewModel();
      }
      return base.OnCreateView(inflater, container, savedInstanceState);
    }

    public override void OnDestroy()
    {
      base.OnDestroy();
      this.ViewModel.OnDestroy();
    }
  }
}
