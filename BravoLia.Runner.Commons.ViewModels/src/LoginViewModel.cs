/*
 * Signs a user in by one of three routes: username and password through SignInCommand, Facebook
 * tokens handed to SignInFacebook, or a Twitter web login through SignInTwitterCommand. When
 * sign-in works, each route refreshes user info, queues and starts a background sync, publishes a
 * connected UserMessage, closes this view model, and then navigates to the view model named in
 * Parameters if one is given. Prepare stores those parameters, and a successful sign-in reads them
 * afterwards. IsLoading raises no change notification of its own, so the password and Facebook
 * routes raise it by hand around their work.
 */
using BravoLia.Runner.Commons.ViewModels.Messages;
using BravoLia.Runner.Commons.ViewModels.Utilities;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Plugin.WebBrowser;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using BravoLia.Runner.Commons.Models.CloudSync;
using BravoLia.Runner.Commons.Models.Proxies;
using UserManager = BravoLia.Runner.Commons.Models.Proxies.UserManager;
using BravoLia.Runner.Commons.Abstractions;

namespace BravoLia.Runner.Commons.ViewModels
{
    public class LoginViewModel : BaseViewModel<SignInParameters>
    {
        private readonly IMvxMessenger _messenger;
        private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// Assigned in Prepare. After a successful sign-in it supplies NextViewModelTypeName, and
        /// the sign-up command hands it on unchanged.
        /// </summary>
        protected SignInParameters Parameters;

        private string _username;
        private string _password;
        private string _errormessage;

        public LoginViewModel(IMvxNavigationService navigationService)
            : base("Settings.json")
        {
            _navigationService = navigationService;
            this.IsLoading = false;

            // The navigation service comes in through the constructor, but the messenger is
            // resolved from the IoC container here.
            _messenger =
                Mvx.IoCProvider.Resolve<IMvxMessenger>();
        }

        public override void Prepare(SignInParameters parameters)
        {
            this.Parameters = parameters;
        }

        public string Username
        {
            get { return _username; }
            set
            {
                SetProperty(ref _username, value);

                // Clears any earlier failure text as soon as the user edits the name.
                ErrorMessage = "";
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                SetProperty(ref _password, value);

                // Same reset as Username, so editing either field removes a stale error.
                ErrorMessage = "";
            }
        }

        public string ErrorMessage
        {
            get { return _errormessage; }
            set { SetProperty(ref _errormessage, value); }
        }

        /// <summary>
        /// Plain auto-property with no notification, which is why callers follow each assignment
        /// with RaisePropertyChanged.
        /// </summary>
        public bool IsLoading { get; set; }

        /// <summary>
        /// Each read returns a new MvxCommand with no CanExecute, so the command can always run.
        /// </summary>
        public MvxCommand SignInCommand
        {
            get
            {
                return new MvxCommand(SignInImplementation);
            }
        }

        public MvxCommand SignInTwitterCommand
        {
            get
            {
                return new MvxCommand(SignInTwitterImplementation);
            }
        }

        public MvxCommand SignUpCommand
        {
            get
            {
                return new MvxCommand(SignUpCommandImplementation);
            }
        }

        public MvxCommand ForgetPasswordCommand
        {
            get
            {
                return new MvxCommand(ForgetPasswordImplementation);
            }
        }


        /// <summary>
        /// Public entry point for Facebook sign-in; the caller obtains the tokens. Each response
        /// value leads to a different outcome, and IsLoading is reset after every branch.
        /// </summary>
        public async void SignInFacebook(string accessToken, string refreshToken)
        {
            IsLoading = true;
            await RaisePropertyChanged(() => IsLoading);

            var result = await Proxy.AuthenticateWithFacebook(accessToken,refreshToken);

            switch (result)
            {
                case Proxy.AuthenticateWithFacebookResponse.ok:

                    ErrorMessage = "";

                    //Request user info
                    UserManager.Instance.User = await UserManager.Instance.RefreshUserInfo();
                    BackgroundSyncManager.Instance.Push(new RequestSyncActivity());
                    BackgroundSyncManager.Instance.ExecuteAsync();

                    //Notify that we are connected                                        
                    _messenger.Publish(new UserMessage(this, true,false));

                    // Closes the login screen before any navigation, so the next view model opens
                    // once login is gone.
                    await _navigationService.Close(this);

                    //Go to the next ViewModel, if specified
                    if (!string.IsNullOrEmpty(Parameters.NextViewModelTypeName))
                    {
                        // Type.GetType resolves the stored name at run time; an unqualified name
                        // is searched only in the calling assembly and mscorlib.
                        await _navigationService.Navigate(Type.GetType(Parameters.NextViewModelTypeName));
                    }

                    break;
                // This case shows a localized alert and leaves ErrorMessage unchanged, whereas the
                // other failure cases set short literal texts.
                case Proxy.AuthenticateWithFacebookResponse.userNotValid:
                    await Mvx.IoCProvider.Resolve<IUserInteraction>().AlertAsync(TextSource.GetText("String_NotConnected"), "", "OK");
                    break;
                case Proxy.AuthenticateWithFacebookResponse.wrongAccessToken:
                    ErrorMessage = "wrongAccessToken";
                    break;
                case Proxy.AuthenticateWithFacebookResponse.unknownError:
                    ErrorMessage = "unknownError";
                    break;
                default:
                    ErrorMessage = "something else went wrong";
                    break;
            }

            IsLoading = false;
            await RaisePropertyChanged(() => IsLoading);
        }

        /// <summary>
        /// Handler behind SignInCommand.
        /// </summary>
        private async void SignInImplementation()
        {
            //We are loading
            IsLoading = true;
            await RaisePropertyChanged(() => IsLoading);

            // The loading state is raised before this half-second wait, so it stays visible at
            // least that long, even when a field is blank.
            await Task.Delay(500);

            // Checks locally before any server call. For example, Username "  " gives false, so
            // Proxy.Authenticate is skipped and the same failure text as for rejected credentials
            // is shown.
            var result =
                !string.IsNullOrWhiteSpace(Username) &&
                !string.IsNullOrWhiteSpace(Password);

            if (result)
            {
                //Authenticate user
                result = await Proxy.Authenticate(Username, Password);
            }

            if (result)
            {
                ErrorMessage = "";

                //Request user info
                UserManager.Instance.User = await UserManager.Instance.RefreshUserInfo();
                BackgroundSyncManager.Instance.Push(new RequestSyncActivity());
                BackgroundSyncManager.Instance.ExecuteAsync();

                //Notify that we are connected                                        
                _messenger.Publish(new UserMessage(this, true,false));

                await _navigationService.Close(this);

                //Go to the next ViewModel, if specified
                if (!string.IsNullOrEmpty(Parameters.NextViewModelTypeName))
                {
                    await _navigationService.Navigate(Type.GetType(Parameters.NextViewModelTypeName));
                }

            }
            else
            {
                ErrorMessage = TextSource.GetText("LoginForm_AuthenticationFailed");
            }

            IsLoading = false;
            await RaisePropertyChanged(() => IsLoading);


        }

        /// <summary>
        /// Closes login and opens SignUpViewModel with the same Parameters, so the next-view-model
        /// target carries through sign-up.
        /// </summary>
        private void SignUpCommandImplementation()
        {
            _navigationService.Close(this);
            _navigationService.Navigate<SignUpViewModel, SignInParameters>(Parameters);
        }

        private void ForgetPasswordImplementation()
        {
            //Go to web to reset password
            Mvx.IoCProvider.Resolve<IMvxWebBrowserTask>().ShowWebPage(ApiUrls.ChangePasswordPageUri.ToString());
        }

        private async void SignInTwitterImplementation()
        {            
            await LoginWithSocialProviderThenGo("Twitter");

        }

        /// <summary>
        /// Builds an external-login URL carrying the provider name and response_type=token, then
        /// waits on IWebAuthenticationBroker until the flow reaches the OAuth redirect URI. The "#"
        /// is added because the token comes back in the URI fragment.
        /// </summary>
        private async Task LoginWithSocialProviderThenGo(string ProviderName)
        {
            var authEndpoint = new Uri($"{ApiUrls.ExternalLoginUri}?provider={ProviderName}&response_type=token&client_id=web&association_userId=&association_userToken=");
            var callbackphase = new Uri(ApiUrls.OauthRedirectUri + "#");
            var resultadoDiferido = await Mvx.IoCProvider.Resolve<IWebAuthenticationBroker>().AuthenticateAsync(authEndpoint, callbackphase);
            // A blank broker result, or one with neither expected marker, ends the method with no
            // message.
            if (!String.IsNullOrWhiteSpace(resultadoDiferido))
            {
                if (resultadoDiferido.Contains("#access_token="))
                {
                    Uri uri = new Uri(resultadoDiferido);
                    // Worked example: the fragment "#access_token=abc&token_type=bearer" is cut
                    // before "&token_type=" to give "#access_token=abc", and Replace then strips
                    // the prefix, leaving "abc". The token is stored before RefreshUserInfo runs.
                    UserManager.Instance.ApiAccessToken = uri.Fragment.ToString().Substring(0, uri.Fragment.IndexOf("&token_type=")).Replace("#access_token=", string.Empty);
                    await UserManager.Instance.RefreshUserInfo();

                    //Close login
                    await _navigationService.Close(this);

                    if (!string.IsNullOrEmpty(Parameters.NextViewModelTypeName))
                    {
                        await _navigationService.Navigate(Type.GetType(Parameters.NextViewModelTypeName));
                    }

                    // As with password sign-in, a sync request is queued and started, and a
                    // UserMessage is published.
                    BackgroundSyncManager.Instance.Push(new RequestSyncActivity());
                    BackgroundSyncManager.Instance.ExecuteAsync();
                    _messenger.Publish(new UserMessage(this, true,false));
                    return;

                }
                else if (resultadoDiferido.Contains("#error=001"))
                {
                    // Shows the same not-connected alert as the Facebook userNotValid case.
                    await Mvx.IoCProvider.Resolve<IUserInteraction>().AlertAsync(TextSource.GetText("String_NotConnected"), "", "OK");
                }
                
            }
        }

    }
}
