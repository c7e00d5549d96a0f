/*
 * Binds RunningDebugViewModel to the runningdebug_layout resource. All inflation, binding and
 * MvvmCross setup come from BaseFragment, and the OnCreateView override only returns the base
 * result. Because the constructor it inherits retains the instance, the fragment and its view
 * model survive configuration changes of the host activity.
 */
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using BravoLia.Runner.Android.Library.Sansung;
using BravoLia.Runner.Commons.ViewModels;
using BravoLia.Runner.Models;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Plugin.Visibility;
using Android.Gms.Maps.Model;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Xamarin.Essentials;
using AndroidX.Lifecycle;
using BravoLia.Runner.Models.FitnessAndCoaching;
using MikePhil.Charting.Charts;
using AndroidX.Fragment.App;
using MvvmCross.Base;
using MvvmCross;
using BravoLia.Runner.Android.Helpers;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.DroidX.RecyclerView;
using BravoLia.Runner.Android.Activities.Trainer;
using AndroidX.RecyclerView.Widget;
using PopupMenu = AndroidX.AppCompat.Widget.PopupMenu;
using MvvmCross.Presenters.Hints;
using MvvmCross.Presenters.Attributes;
using MvvmCross.ViewModels;
using Android.Graphics;
using Android.Content.Res;

namespace BravoLia.Runner.Android.Fragments
{
    /// <summary>
    /// Register fixes the Java class name, so Android can recreate this fragment by that name, for
    /// example when a layout declares it or the state is restored.
    /// </summary>
    [Register("bravolia.runner.android.fragments.RunningDebugFragment")]
    public class RunningDebugFragment : BaseFragment<RunningDebugViewModel>
    {
        /// <summary>
        /// The layout that BaseFragment inflates with binding against RunningDebugViewModel.
        /// </summary>
        protected override int FragmentId
        {
            get
            {
                return Resource.Layout.runningdebug_layout;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            return view;
        }
    }
}
