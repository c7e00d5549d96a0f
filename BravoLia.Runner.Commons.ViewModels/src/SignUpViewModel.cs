/*
 * Drives a sign-up form. Each input setter reruns its own validator, which sets a private validity
 * flag and an error message and raises change notifications, so the registration button's enabled
 * state stays current. The email validator is asynchronous and asks the server whether the address
 * is already taken, using a counter so that stale replies are dropped. Registration reruns all
 * validators, then registers, authenticates, saves and refreshes the user, and closes this view.
 * It then navigates to a view model type named in the parameters received through Prepare, if one
 * is given. Any failure shows one generic error message, and a loading flag brackets the work.
 */
using BravoLia.Commons.Models;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.ViewModels.Utilities;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.WebBrowser;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace BravoLia.Runner.Commons.ViewModels
{
    public class SignUpViewModel : BaseViewModel<SignInParameters>
    {
        private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// Each email check increments this and keeps its own copy. After the server call, a check
        /// whose copy no longer matches returns without touching state. For example, typing two
        /// addresses quickly starts checks 5 and 6; if check 5 answers last, 5 != 6, so its reply
        /// is ignored.
        /// </summary>
        private int _emailCheckId;
        private bool isNameValid,
            isEmailValid,
            isPasswordValid;

        /// <summary>
        /// Set by Prepare and read only after authentication succeeds, to find the optional next
        /// view model.
        /// </summary>
        protected SignInParameters Parameters;
        /// <summary>
        /// Defaults to the first of January, 35 years before the current year.
        /// </summary>
        private DateTime? _birthday = new DateTime(DateTime.Now.Year - 35, 1, 1);

        public SignUpViewModel(IMvxNavigationService navigationService) : base("Settings.json")
        {
            _navigationService = navigationService;
            // Assigning through the setters runs the name and email validators at construction.
            // Both fields therefore start invalid with the "*" marker.
            Username = FirstName = "";
        }

        public override void Prepare(SignInParameters parameters)
        {
            Parameters = parameters;
        }

        /// <summary>
        /// The three flags are written only by the validators, so this reflects the most recent
        /// check of each field.
        /// </summary>
        public bool RegistrationButtonIsEnabled => isNameValid && isEmailValid && isPasswordValid;

        private string _username, _password, _firstName;

        public string Username
        {
            get
            {
                return _username;
            }
            set
            {
                _username = value;
                // Every keystroke starts an asynchronous existence lookup; replies can arrive out
                // of order, so only the latest lookup decides the flag.
                CheckEmailCommandImplementation();
            }
        }
        public string Password
        {
            get
            {
                return _password;
            }

            set
            {
                _password = value;
                CheckPasswordCommandImplementation();
            }
        }
        public string FirstName
        {
            get
            {
                return _firstName;
            }

            set
            {
                _firstName = value;
                CheckNameCommandImplementation();
            }
        }

        public DateTime? Birthday
        {
            get { return _birthday; }
            set
            {
                SetProperty(ref _birthday, value);
            }
        }

        public bool IsLoading { get; set; }
        public string UsernameErrorMessage { get; set; }
        public string PasswordErrorMessage { get; set; }
        public string NameErrorMessage { get; set; }
        public string ErrorMessage { get; set; }

       /// <summary>
       /// Each read of these properties builds a new command instance.
       /// </summary>
       public MvxCommand CheckNameCommand => new MvxCommand(CheckNameCommandImplementation);
        public MvxCommand CheckPasswordCommand => new MvxCommand(CheckPasswordCommandImplementation);
        public MvxCommand CheckEmailCommand => new MvxCommand(CheckEmailCommandImplementation);
        public MvxCommand RegisterCommand => new MvxCommand(RegisterCommandImplementation);
        public MvxCommand PrivacyPolicyCommand => new MvxCommand(PrivacyPolicyCommandImplemtation);
        public MvxCommand SelectDateCommand => new MvxCommand(SelectDateCommandImplementation);


        /// <summary>
        /// Validates all fields again before submitting, so a form never edited still shows its
        /// markers instead of registering.
        /// </summary>
        async void RegisterCommandImplementation()
        {
            CheckNameCommandImplementation();
            CheckPasswordCommandImplementation();
            CheckEmailCommandImplementation();

            if (RegistrationButtonIsEnabled)
            {
                IsLoading = true;
                await RaisePropertyChanged(() => IsLoading);

                try
                {
                    try
                    {
                        // Writes the name and birthday onto the shared user before any server
                        // call, so they stay set even if registration then fails.
                        UserManager.Instance.User.FirstName = FirstName;


                        UserManager.Instance.User.Birthday = Birthday;


                        var language = Mvx.IoCProvider.Resolve<IText2Speech>().GetCurrentLanguage();
                        // The trimmed username is passed in two positions, and two other fields
                        // are sent empty. The language comes from the text-to-speech service.
                        bool res = await Proxy.RegisterUserViaApp(Username.Trim(), FirstName, string.Empty, Birthday, string.Empty, language, Username.Trim(), Password);
                        if (!res)
                        {
                            ErrorMessage = TextSource.GetText("RegistrationForm_Error");
                            await RaisePropertyChanged(() => ErrorMessage);
                            return;
                        }

                        // Logs in with the trimmed username but the password exactly as typed.
                        res = await Proxy.Authenticate(Username.Trim(), Password);
                        if (res)
                        {
                            var saveuser = await UserManager.Instance.SaveUser();
                            await UserManager.Instance.RefreshUserInfo();
                            // Closes sign-up before navigating onward, after the user has been
                            // saved and refreshed.
                            await _navigationService.Close(this);
                          

                            // The type is resolved from its name with Type.GetType. Navigation
                            // happens only when a name was supplied.
                            if (!string.IsNullOrEmpty(Parameters.NextViewModelTypeName))
                                await _navigationService.Navigate(Type.GetType(Parameters.NextViewModelTypeName));
                        }
                        else
                        {
                            ErrorMessage = TextSource.GetText("RegistrationForm_Error");
                            await RaisePropertyChanged(() => ErrorMessage);
                        }
                    }
                    catch
                    {
                        // Any exception from the steps above, server calls included, ends with the
                        // same generic message as a rejected registration.
                        ErrorMessage = TextSource.GetText("RegistrationForm_Error");
                        await RaisePropertyChanged(() => ErrorMessage);
                    }
                }
                finally
                {
                    // Runs on every exit path, including the early return after a failed
                    // registration, so the loading indicator is always cleared.
                    IsLoading = false;
                    await RaisePropertyChanged(() => IsLoading);
                }
            }
        }


        private void SelectDateCommandImplementation()
        {
        }

        /// <summary>
        /// Order matters: the cheap local checks run first, so the server is only asked about
        /// addresses that are well-formed. The address is trimmed for both the local check and
        /// the lookup.
        /// </summary>
        async void CheckEmailCommandImplementation()
        {
            var check = ++_emailCheckId;
            // Empty input gets the "*" marker without a server call. Whitespace-only input is
            // non-empty here and fails the format check after trimming.
            if (string.IsNullOrEmpty(Username))
            {
                isEmailValid = false;
                UsernameErrorMessage = "*";
            }
            else if (!IsEmail(Username.Trim()))
            {
                isEmailValid = false;
                UsernameErrorMessage = TextSource.GetText("RegistrationForm_EmailNotValid");
            }
            else if (!await Proxy.EmailExists(Username.Trim()))
            {
                // The staleness guard is needed only after the await. The earlier branches
                // complete synchronously, before any newer check can start.
                if (check != _emailCheckId) return;
                isEmailValid = true;
                UsernameErrorMessage = string.Empty;
            }
            else
            {
                if (check != _emailCheckId) return;
                isEmailValid = false;
                UsernameErrorMessage = TextSource.GetText("RegistrationForm_EmailExists");
            }

            // Runs for every branch that was not dropped as stale, so the message and button state
            // update together.
            await RaisePropertyChanged(() => UsernameErrorMessage);
            await RaisePropertyChanged(() => RegistrationButtonIsEnabled);
        }

        private void CheckPasswordCommandImplementation()
        {
            // The password is validated untrimmed, and it is sent untrimmed.
            if (string.IsNullOrEmpty(Password))
            {
                isPasswordValid = false;
                PasswordErrorMessage = "*";
            }
            else if (!MatchPassword(Password))
            {
                isPasswordValid = false;
                PasswordErrorMessage = TextSource.GetText("Shared_PasswordNotMatchCriteria");
            }
            else
            {
                isPasswordValid = true;
                PasswordErrorMessage = "";
            }

            // Notifications are not awaited here, unlike in the email check.
            RaisePropertyChanged(() => PasswordErrorMessage);
            RaisePropertyChanged(() => RegistrationButtonIsEnabled);
        }

        private void PrivacyPolicyCommandImplemtation()
        {
             // The URL is read from the shared text resources by key and opened through the web
             // browser plugin.
             string url = SharedTextSource.GetText("String_PrinovoPrivacyPolicyWebUrl");

            Mvx.IoCProvider.Resolve<IMvxWebBrowserTask>().ShowWebPage(url);


        }

        private void CheckNameCommandImplementation()
        {
            // Only emptiness is checked, so a name of spaces counts as valid.
            if (string.IsNullOrEmpty(FirstName))
            {
                isNameValid = false;
                NameErrorMessage = "*";

               

            }
            else
            {
                isNameValid = true;
                NameErrorMessage = "";
            }

            RaisePropertyChanged(() => NameErrorMessage);
            RaisePropertyChanged(() => RegistrationButtonIsEnabled);
        }



        public bool IsEmail(string email)
        {

            if (string.IsNullOrEmpty(email))
                return false;

            return Regex.IsMatch(email, @"^[a-zA-Z0-9._%+-]+@[a-zA-Z0-9.-]+\.[a-zA-Z]{2,}\z");
        }

        /// <summary>
        /// Both criteria must hold: at least one digit and at least six characters. "abc12" scores
        /// 1 and fails, while "abcde1" scores 2 and passes. char.IsDigit also accepts non-ASCII
        /// digits.
        /// </summary>
        public bool MatchPassword(string password)
        {
            if (string.IsNullOrEmpty(password))
                return false;

            int numChecks = 0;

            if (password.ToCharArray().Any(char.IsDigit))
                numChecks++;

            if (password.Length >= 6)
                numChecks++;

            if (numChecks == 2)
                return true;

            return false;
        }
    }
}
