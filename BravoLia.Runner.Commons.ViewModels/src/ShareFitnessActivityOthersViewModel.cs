/*
 * Lets the user send one stored fitness activity to one of four external services, picked by a
 * number from 1 to 4 kept in a single field. Prepare loads the activity by id. The selected number
 * drives the bindable selection flags, the label texts and which provider is connected or posted
 * to. Connecting runs a browser-based login flow that carries a one-time token for the current
 * user. Sharing queues a post request on the background sync manager, connecting first if needed,
 * then queues user and activity sync, starts the queue and closes the screen. OnProviderChanged
 * fires whenever the selection or connection state may have changed, so the view can re-read the
 * texts.
 */
using MvvmCross.Navigation;
using System.Threading.Tasks;
using MvvmCross.Commands;
using BravoLia.Commons.Models;
using System;
using MvvmCross;
using BravoLia.Runner.Commons.Models.Database;
using Xamarin.Forms;
using Xamarin.Essentials;
using Humanizer;
using FluentDateTime;
using BravoLia.Runner.Commons.Models.CloudSync;
using BravoLia.Runner.Commons.Abstractions;
using System.Web;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.Models;

namespace BravoLia.Runner.Commons.ViewModels
{
    /// <summary>
    /// Screen model for the share-to-other-services page; the number in _selectedOption is the only
    /// state that changes after Prepare, apart from the loaded activity.
    /// </summary>
    public class ShareFitnessActivityOthersViewModel : BaseViewModel<ShareFitnessActivityViewModelParameters>
    {
        /// <summary>
        /// Loaded once in Prepare; every post request and the toast identifier read from it, so
        /// sharing depends on Prepare having run first.
        /// </summary>
        FitnessActivity activity;
        private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// Carries no arguments; subscribers are expected to re-read ProviderText1, ProviderText2
        /// and OptionTextSelected when it fires.
        /// </summary>
        public event ProviderChangedEventHandler OnProviderChanged;
        ShareFitnessActivityViewModelParameters parameters;
        /// <summary>
        /// Mapping used throughout: 1 Runkeeper, 2 Strava, 3 Smashrun, 4 Sensoria, starting on
        /// Runkeeper. Any other value matches no switch case, so the texts come back empty and
        /// connecting does nothing.
        /// </summary>
        private int _selectedOption = 1;
        private readonly IDeviceInformation deviceInformation = Mvx.IoCProvider.Resolve<IDeviceInformation>();

        public ShareFitnessActivityOthersViewModel(IMvxNavigationService navigationService) : base("FitnessActivity.json")
        {
            _navigationService = navigationService;
        }

        public override void Prepare(ShareFitnessActivityViewModelParameters param)
        {
            // Only ItemId is read from the parameters; the true argument is passed through to the
            // data context unchanged.
            activity = DataContext.Instance.GetFitnessActivity(param.ItemId, true);
        }

        public override void ViewAppearing()
        {
            // Raised on every appearance so the connection texts are refreshed, for example after
            // returning from the external login flow.
            OnProviderChanged?.Invoke();
        }

        /// <summary>
        /// Each read of these properties builds a new command object around the same private
        /// handler.
        /// </summary>
        public MvxCommand SharingCommand => new MvxCommand(SharingCommandImplementation);

        public MvxCommand<string> SelectOptionCommand => new MvxCommand<string>(SelectOptionCommandImplementation);
        public MvxCommand ConnectCommand => new MvxCommand(ConnectCommandImplementation);

        /// <summary>
        /// The selected number picks the provider name sent to the login flow. The event is raised
        /// only on a CONNECTED result; the already-connected and not-connected outcomes have
        /// already shown their alert inside ConnectToSocialProvider, and an unknown response ends
        /// silently.
        /// </summary>
        private async void ConnectCommandImplementation()
        {
            switch(_selectedOption)
            {
                case 1:
                    if (await ConnectToSocialProvider("Runkeeper") == ConnectToSocialProviderResult.SOCIAL_PROVIDER_CONNECTED)
                    {
                        OnProviderChanged?.Invoke();
                    }
                    break;
                case 2:
                    if (await ConnectToSocialProvider("Strava") == ConnectToSocialProviderResult.SOCIAL_PROVIDER_CONNECTED)
                    {
                        OnProviderChanged?.Invoke();
                    }
                    break;
                case 3:
                    if (await ConnectToSocialProvider("Smashrun") == ConnectToSocialProviderResult.SOCIAL_PROVIDER_CONNECTED)
                    {
                        OnProviderChanged?.Invoke();
                    }
                    break;
                case 4:
                    if (await ConnectToSocialProvider("Sensoria") == ConnectToSocialProviderResult.SOCIAL_PROVIDER_CONNECTED)
                    {
                        OnProviderChanged?.Invoke();
                    }
                    break;
            }
        }

        /// <summary>
        /// The string comes from the view and goes through int.Parse, so a non-numeric value throws
        /// FormatException. All four flags are raised because the flag that was true before must
        /// also turn false; for "3", Option3Selected becomes true and flags 1, 2 and 4 become
        /// false.
        /// </summary>
        private void SelectOptionCommandImplementation(string selectedOption)
        {
            _selectedOption = int.Parse(selectedOption);
            RaisePropertyChanged(() => Option1Selected);
            RaisePropertyChanged(() => Option2Selected);
            RaisePropertyChanged(() => Option3Selected);
            RaisePropertyChanged(() => Option4Selected);
            OnProviderChanged?.Invoke();
        }

        /// <summary>
        /// For the selected provider, a post request is queued at once if the user is already
        /// connected; otherwise the login flow runs first and the request is queued only on a
        /// CONNECTED result. The steps after the switch run whatever the outcome, so a failed
        /// connection still shows the toast, queues both sync requests and closes the screen.
        /// </summary>
        private async void SharingCommandImplementation()
        {
            switch(_selectedOption)
            {
                case 1:   //Runkeeper
                    if(UserManager.Instance.RunkeeperIsConnected)
                    {
                        RequestPostRunkeeperActivity request = new RequestPostRunkeeperActivity(activity, TextSource.GetText("String_ToastTextSentSuccessfully"));
                        BackgroundSyncManager.Instance.Push(request);
                    }
                    else if (await ConnectToSocialProvider("Runkeeper") == ConnectToSocialProviderResult.SOCIAL_PROVIDER_CONNECTED)
                    {
                        RequestPostRunkeeperActivity request = new RequestPostRunkeeperActivity(activity, TextSource.GetText("String_ToastTextSentSuccessfully"));
                        BackgroundSyncManager.Instance.Push(request);
                    }
                    break;
                case 2: //Strava
                    if(UserManager.Instance.StravaIsConnected)
                    {
                        RequestPostStravaActivity request = new RequestPostStravaActivity(activity, TextSource.GetText("String_ToastTextSentSuccessfully"));
                        BackgroundSyncManager.Instance.Push(request);
                    }
                    else if (await ConnectToSocialProvider("Strava") == ConnectToSocialProviderResult.SOCIAL_PROVIDER_CONNECTED)
                    {
                        RequestPostStravaActivity request = new RequestPostStravaActivity(activity, TextSource.GetText("String_ToastTextSentSuccessfully"));
                        BackgroundSyncManager.Instance.Push(request);
                    }
                    break;
                case 3: //Smashrun
                    if (UserManager.Instance.SmashrunIsConnected)
                    {
                        RequestPostSmashrunActivity request = new RequestPostSmashrunActivity(activity, TextSource.GetText("String_ToastTextSentSuccessfully"));
                        BackgroundSyncManager.Instance.Push(request);
                    }
                    else if (await ConnectToSocialProvider("Smashrun") == ConnectToSocialProviderResult.SOCIAL_PROVIDER_CONNECTED)
                    {
                        RequestPostSmashrunActivity request = new RequestPostSmashrunActivity(activity, TextSource.GetText("String_ToastTextSentSuccessfully"));
                        BackgroundSyncManager.Instance.Push(request);
                    }
                    break;
                case 4: //Sensoria
                    if (UserManager.Instance.SensoriaIsConnected)
                    {
                        RequestPostSensoriaActivity request = new RequestPostSensoriaActivity(activity, TextSource.GetText("String_ToastTextSentSuccessfully"));
                        BackgroundSyncManager.Instance.Push(request);
                    }
                    else if (await ConnectToSocialProvider("Sensoria") == ConnectToSocialProviderResult.SOCIAL_PROVIDER_CONNECTED)
                    {
                        RequestPostSensoriaActivity request = new RequestPostSensoriaActivity(activity, TextSource.GetText("String_ToastTextSentSuccessfully"));
                        BackgroundSyncManager.Instance.Push(request);
                    }
                    break;
            }
            // The toast uses the activity's LocalId as its identifier string, so it depends on the
            // activity loaded in Prepare.
            Mvx.IoCProvider.Resolve<IUserInteraction>().ToastNotification(TextSource.GetText("String_ToastTextTitle"), TextSource.GetText("String_ToastTextBody"), activity.LocalId.ToString());
            // These two requests are queued after any provider post, so they sit behind it on the
            // same manager.
            BackgroundSyncManager.Instance.Push(new RequestUpdateUserData());
            BackgroundSyncManager.Instance.Push(new RequestSyncActivity());
            // Not awaited: the queue keeps running in the background while the navigation service
            // closes this screen.
            BackgroundSyncManager.Instance.ExecuteAsync();
            await _navigationService.Close(this);
        }

        /// <summary>
        /// Constant, so the share button is never disabled from this model.
        /// </summary>
        public bool ShareButtonEnabled => true;
        /// <summary>
        /// Each flag compares the selected number with one value, so at most one flag is true at a
        /// time, and none is true when the number is outside 1 to 4.
        /// </summary>
        public bool Option1Selected => _selectedOption == 1;
        public bool Option2Selected => _selectedOption == 2;
        public bool Option3Selected => _selectedOption == 3;
        public bool Option4Selected => _selectedOption == 4;

        /// <summary>
        /// Localized display name of the selected provider, and empty for an unknown number;
        /// ProviderText1 inserts it into its template.
        /// </summary>
        public string OptionTextSelected
        { 
            get
            {
                string result = String.Empty;
                switch (_selectedOption)
                {
                    case 1:
                        result = TextSource.GetText("String_RunKeeper");
                        break;
                    case 2:
                        result = TextSource.GetText("String_Strava");
                        break;
                    case 3:
                        result = TextSource.GetText("String_Smashrun");
                        break;
                    case 4:
                        result = TextSource.GetText("String_Sensoria");
                        break;
                }
                return result;
            }
        }
        /// <summary>
        /// Picks the connected or not-connected template from the provider's flag in UserManager,
        /// URL-decodes it (so escapes such as %20 or + become spaces) and then fills the {0} slot
        /// with OptionTextSelected. With option 2 and Strava not connected, the result is the
        /// decoded String_ProviderNotConnected1 text with the Strava label inserted.
        /// </summary>
        public string ProviderText1
        {
            get
            {
                string result = String.Empty;
                switch (_selectedOption)
                {
                    case 1:
                        if(UserManager.Instance.RunkeeperIsConnected)
                        {
                            result = string.Format(HttpUtility.UrlDecode(TextSource.GetText("String_ProviderConnected1")), OptionTextSelected);
                        }
                        else
                        {
                            result = string.Format(HttpUtility.UrlDecode(TextSource.GetText("String_ProviderNotConnected1")), OptionTextSelected);
                        }
                        break;
                    case 2:
                        if (UserManager.Instance.StravaIsConnected)
                        {
                            result = string.Format(HttpUtility.UrlDecode(TextSource.GetText("String_ProviderConnected1")), OptionTextSelected);
                        }
                        else
                        {
                            result = string.Format(HttpUtility.UrlDecode(TextSource.GetText("String_ProviderNotConnected1")), OptionTextSelected);
                        }
                        break;
                    case 3:
                        if (UserManager.Instance.SmashrunIsConnected)
                        {
                            result = string.Format(HttpUtility.UrlDecode(TextSource.GetText("String_ProviderConnected1")), OptionTextSelected);
                        }
                        else
                        {
                            result = string.Format(HttpUtility.UrlDecode(TextSource.GetText("String_ProviderNotConnected1")), OptionTextSelected);
                        }
                        break;
                    case 4:
                        if (UserManager.Instance.SensoriaIsConnected)
                        {
                            result = string.Format(HttpUtility.UrlDecode(TextSource.GetText("String_ProviderConnected1")), OptionTextSelected);
                        }
                        else
                        {
                            result = string.Format(HttpUtility.UrlDecode(TextSource.GetText("String_ProviderNotConnected1")), OptionTextSelected);
                        }
                        break;
                }
                return result;
            }
        }
        /// <summary>
        /// Second line of the connection message: empty when the selected provider is connected,
        /// otherwise the decoded String_ProviderNotConnected2 text with nothing formatted into it.
        /// </summary>
        public string ProviderText2
        {
            get
            {
                string result = String.Empty;
                switch (_selectedOption)
                {
                    case 1:
                        if (UserManager.Instance.RunkeeperIsConnected)
                        {
                            result = string.Empty;
                        }
                        else
                        {
                            result = HttpUtility.UrlDecode(TextSource.GetText("String_ProviderNotConnected2"));
                        }
                        break;
                    case 2:
                        if (UserManager.Instance.StravaIsConnected)
                        {
                            result = string.Empty;
                        }
                        else
                        {
                            result = HttpUtility.UrlDecode(TextSource.GetText("String_ProviderNotConnected2"));
                        }
                        break;
                    case 3:
                        if (UserManager.Instance.SmashrunIsConnected)
                        {
                            result = string.Empty;
                        }
                        else
                        {
                            result = HttpUtility.UrlDecode(TextSource.GetText("String_ProviderNotConnected2"));
                        }
                        break;
                    case 4:
                        if (UserManager.Instance.SensoriaIsConnected)
                        {
                            result = string.Empty;
                        }
                        else
                        {
                            result = HttpUtility.UrlDecode(TextSource.GetText("String_ProviderNotConnected2"));
                        }
                        break;
                }
                return result;
            }
        }

        /// <summary>
        /// Asks the user only when the current status is not Granted, and returns false only when
        /// that request is also not granted; a permission that was already granted returns true
        /// with no prompt.
        /// </summary>
        public async Task<bool> RequestStoragePermission()
        {
            PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
            if (status != PermissionStatus.Granted)
            {
                Console.WriteLine("Does not have storage permission granted, requesting.");
                var results = await Permissions.RequestAsync<Permissions.StorageWrite>();
                if (results != PermissionStatus.Granted)
                {
                    Console.WriteLine($"Storage permission Denied.");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the external login address with the provider name, a token response type, client
        /// id web, the user id and a freshly created one-time token. If reading the user or
        /// creating the token throws, the flow still starts, using Guid.Empty and the literal
        /// "error" instead. The broker's returned string is then sorted by substring.
        /// </summary>
        private async Task<ConnectToSocialProviderResult> ConnectToSocialProvider(string ProviderName)
        {
            Guid association_user;
            string association_token;

            try
            {
                association_user = UserManager.Instance.User.Id;
                association_token = await Proxy.CreateOtp();
            }
            catch
            {
                association_user = Guid.Empty;
                association_token = "error";
            }

            // Guid.Empty formats as all-zero groups in the default hyphenated form, so the query
            // always carries a value for association_userId.
            Uri StartUri = new Uri($"{ApiUrls.ExternalLoginUri}?provider={ProviderName}&response_type=token&client_id=web&association_userId={association_user}&association_userToken={association_token}");
            // The trailing "#" matches the fragment form the checks below look for, as in
            // "#access_token=" or "#error=001".
            Uri EndUri = new Uri(ApiUrls.OauthRedirectUri + "#");
            var webAuthenticationResult = await Mvx.IoCProvider.Resolve<IWebAuthenticationBroker>().AuthenticateAsync(StartUri, EndUri);
            // A null, empty or whitespace result skips every check and falls through to
            // UNKNOWRESPONSE with no alert.
            if (!string.IsNullOrWhiteSpace(webAuthenticationResult))
            {
                // Checked first, so a result holding both a token and an error code counts as
                // connected. Refreshing the user info comes before the return, so the IsConnected
                // flags that ProviderText1 and ProviderText2 read are updated before callers raise
                // OnProviderChanged.
                if (webAuthenticationResult.Contains("#access_token="))
                {
                    await UserManager.Instance.RefreshUserInfo();
                    return ConnectToSocialProviderResult.SOCIAL_PROVIDER_CONNECTED;

                }
                else if (webAuthenticationResult.Contains("#error=002"))
                {
                    // The alert is awaited, so callers only get the result after the user
                    // dismisses it.
                    await Mvx.IoCProvider.Resolve<IUserInteraction>().AlertAsync(TextSource.GetText("String_AlreadyConnected"), "", "OK");
                    return ConnectToSocialProviderResult.SOCIAL_PROVIDER_ALREADYCONNECTED;
                }
                else if (webAuthenticationResult.Contains("#error=001"))
                {
                    await Mvx.IoCProvider.Resolve<IUserInteraction>().AlertAsync(TextSource.GetText("String_NotConnected"), "", "OK");
                    return ConnectToSocialProviderResult.SOCIAL_PROVIDER_NOTCONNECTED;
                }
            }
            // Any non-empty result without one of the three markers also ends here.
            return ConnectToSocialProviderResult.SOCIAL_PROVIDER_UNKNOWRESPONSE;
        }

        /// <summary>
        /// Only CONNECTED triggers further work in the callers; the other three values are treated
        /// the same way by both command handlers.
        /// </summary>
        private enum ConnectToSocialProviderResult
        {
            SOCIAL_PROVIDER_ALREADYCONNECTED,
            SOCIAL_PROVIDER_CONNECTED,
            SOCIAL_PROVIDER_NOTCONNECTED,
            SOCIAL_PROVIDER_UNKNOWRESPONSE
        }

        /// <summary>
        /// Parameterless, so listeners learn only that something changed and must re-read the
        /// properties themselves.
        /// </summary>
        public delegate void ProviderChangedEventHandler();
    }
}
