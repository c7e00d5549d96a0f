/*
 * Shows the navigation drawer menu and turns two view-model events into platform actions. A menu
 * selection closes the drawer and then runs the view model's navigation. A support request opens
 * an e-mail chooser. Handlers are attached when the view is created and detached when it is
 * destroyed.
 */
using System;
using Android.Content;
using Android.Views;
using Android.OS;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;
using BravoLia.Runner.Commons.ViewModels;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Binding.BindingContext;
using BravoLia.Runner.Android.Activities;
using System.Threading.Tasks;
using System.Diagnostics;
using Android.Util;

namespace BravoLia.Runner.Android.Fragments
{
    /// <summary>
    /// Placed in the menu frame of the main view model's screen and kept off the back stack.
    /// </summary>
    [MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.menu_frame, addToBackStack: false)]
    public class HamburgerMenuFragment : MvxFragment<HamburgerMenuViewModel>
    {
        Google.Android.Material.Navigation.NavigationView navigationView;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.FragmentHamburgerMenu, null);

            navigationView = view.FindViewById<Google.Android.Material.Navigation.NavigationView>(Resource.Id.nav_view);

            // Removed again in OnDestroyView; without that, each recreated view would add another
            // handler to the same view model.
            this.ViewModel.OnSelectedMenuItem += ViewModel_OnSelectedMenuItem;
            this.ViewModel.OnShowSupportPage += ViewModel_OnShowSupportPage;

            return view;
        }

        private void ViewModel_OnShowSupportPage()
        {
            var mailIntent = new Intent(Intent.ActionSend);

            mailIntent.PutExtra(Intent.ExtraEmail, new string[] { "support@example-app.example" });
            // A fresh GUID in the subject makes each support mail distinct.
            mailIntent.PutExtra(Intent.ExtraSubject, "SUPPORT - Prinovo Runner ANDROID [" + Guid.NewGuid().ToString() + "]");
            mailIntent.SetType("text/plain");

            StartActivity(Intent.CreateChooser(mailIntent, "Send e-mail"));
        }

        /// <summary>
        /// Does nothing once the fragment is detached, because Activity is then null. Otherwise it
        /// asks the drawer to close and runs navigation 250 ms later, in the continuation.
        /// </summary>
        private async void ViewModel_OnSelectedMenuItem(object sender, EventArgs e)
        {
            if (this.Activity != null)
            {
                ((MainActivity)Activity)._drawerLayout.CloseDrawers();

                await Task.Delay(250);

                this.ViewModel.ViewModelNavigation();
            }
        }

        public override void OnDestroyView()
        {
            this.ViewModel.OnSelectedMenuItem -= ViewModel_OnSelectedMenuItem;
            this.ViewModel.OnShowSupportPage -= ViewModel_OnShowSupportPage;

            base.OnDestroyView();
        }

        public override void OnResume()
        {
            base.OnResume();

            this.ViewModel.ResumeCommand.Execute(500);
        }
    }
}
