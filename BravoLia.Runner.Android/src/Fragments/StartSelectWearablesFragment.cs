/*
 * Binds StartSelectWearablesViewModel to startselectwearables_layout through BaseFragment, and
 * refreshes the view model's displayed state on every resume.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using BravoLia.Runner.Android.Library.Garmin;
using BravoLia.Runner.Commons.ViewModels;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Com.Garmin.Android.Apis.Connectiq;


namespace BravoLia.Runner.Android.Fragments
{
    [Register("bravolia.runner.android.fragments.StartSelectWearablesFragment")]
    public class StartSelectWearablesFragment : BaseFragment<StartSelectWearablesViewModel>
    {
        protected override int FragmentId
        {
            get
            {
                return Resource.Layout.startselectwearables_layout;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Called after base.OnResume each time the fragment becomes visible again, not just on
            // creation.
            this.ViewModel.RefreshUI();
        }
    }
}
