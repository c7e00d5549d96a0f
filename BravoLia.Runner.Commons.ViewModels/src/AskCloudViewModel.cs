/*
 * A screen that offers sign in, sign up or skipping, and carries the SignInParameters received in
 * Prepare on to whichever screen follows. Each command first closes this view model and then
 * navigates. Sign in and sign up pass the same parameters to LoginViewModel or SignUpViewModel.
 * "Not now" navigates to the type named in NextViewModelTypeName, but only when a name is present.
 */
using System;
using System.Threading;
using BravoLia.Commons.Models.Utilities;
using BravoLia.Runner.Commons.ViewModels.Utilities;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace BravoLia.Runner.Commons.ViewModels
{
    public class AskCloudViewModel : BaseViewModel<SignInParameters>
    {
        private readonly IMvxNavigationService _navigationService;
        protected SignInParameters Parameters;


        public AskCloudViewModel(IMvxNavigationService navigationService) : base("Settings.json")
        {
            _navigationService = navigationService;
        }

        public override void Prepare(SignInParameters parameter)
        {
            Parameters = parameter;
        }

        public bool ShowNotNow
        {
            // Reads Parameters without a null check, so it relies on Prepare having stored a
            // non-null parameter; only NotNowCommandImplementation tests for null.
            get { return Parameters.ShowNotNow; }
        }

        /// <summary>
        /// Each read of these properties builds a new MvxCommand instance.
        /// </summary>
        public MvxCommand SignInCommand => new MvxCommand(SignInImplementation);
        public MvxCommand SignUpCommand => new MvxCommand(SignUpCommandImplementation);
        public MvxCommand NotNowCommand => new MvxCommand(NotNowCommandImplementation);

        private void SignInImplementation()
        {
            _navigationService.Close(this, default(CancellationToken));
            _navigationService.Navigate<LoginViewModel, SignInParameters>(
                Parameters
            );
        }

        private void SignUpCommandImplementation()
        {
            _navigationService.Close(this, default(CancellationToken));
            _navigationService.Navigate<SignUpViewModel, SignInParameters>(
                Parameters
            );
        }

        private void NotNowCommandImplementation()
        {
            _navigationService.Close(this, default(CancellationToken));
            if (Parameters != null && !string.IsNullOrEmpty(Parameters.NextViewModelTypeName))
            {
                // Type.GetType returns null when the name cannot be resolved, so the stored name
                // must be one it can find, normally assembly-qualified.
                _navigationService.Navigate(Type.GetType(Parameters.NextViewModelTypeName));
            }
        }

    }
}
