/*
 * Binds StartSelectActivityViewModel to startselectactivity_layout through BaseFragment, and asks
 * the view model to refresh its displayed state every time the fragment resumes.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using BravoLia.Runner.Android.Activities;
using BravoLia.Runner.Android.Resources.Drawables;
using BravoLia.Runner.Commons;
using BravoLia.Runner.Commons.ViewModels;
using BravoLia.Runner.Models;
using MvvmCross.Platforms.Android.Presenters.Attributes;


namespace BravoLia.Runner.Android.Fragments
{
    [Register("bravolia.runner.android.fragments.StartSelectActivityFragment")]
    public class StartSelectActivityFragment : BaseFragment<StartSelectActivityViewModel>
    {
        protected override int FragmentId
        {
            get
            {
                return Resource.Layout.startselectactivity_layout;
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
            // Runs after base.OnResume, on every return to the screen and not only the first time,
            // so changes made on other screens are shown.
            this.ViewModel.RefreshUI();
        }
    }
}
