/*
 * Backs the screen shown before an activity starts: the live activity toggle, the countdown state
 * and the share commands. BeginCommand closes this screen and opens RunningViewModel. The live
 * activity flag combines a local field with the user's stored setting, and only premium users can
 * keep it on. A public static flag, CloseAndGoToTrainingPlanSelector, is checked in OnResume to
 * swap this screen for the training plan list, and the static Instance points at the latest
 * constructed view model until then.
 */
using BravoLia.Commons.Abstractions;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.Models.CloudSync;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.ViewModels.TrainingPlans;
using MvvmCross;
using MvvmCross.Commands;

using MvvmCross.Navigation;

namespace BravoLia.Runner.Commons.ViewModels
{
    public class StartViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// Every constructor resets this flag to false, and OnResume clears it once acted on. A
        /// request is therefore lost if a new instance is built first.
        /// </summary>
        public static bool CloseAndGoToTrainingPlanSelector = false;
        public static StartViewModel Instance;

        //--------------------------------------------

        public StartViewModel(IMvxNavigationService navigationService) : base("MainPage.json")
        {
            _navigationService = navigationService;

            StartViewModel.CloseAndGoToTrainingPlanSelector = false;
            Instance = this;
        }

        public void Init()
        {
        }

        /// <summary>
        /// If the stored setting is on but the user is no longer premium, assigning false makes the
        /// setter write false back to the settings, without going to the premium screen.
        /// </summary>
        public void OnResume()
        {
            // Para si vuelven del apagado y el sistema crambia de opinion y lo apaga
            if (UserManager.Instance.User.Settings.LiveActivity && !UserManager.Instance.User.IsPremium)
                IsLiveActivity = false;

            //--------------------------------------------
            // Check to see if we've been asked to close the screen and go to
            // the training plan selector
            if (StartViewModel.CloseAndGoToTrainingPlanSelector)
            {
                // Closes first, then opens the plan list, then clears the flag and Instance so a
                // later resume does not repeat the navigation.
                _navigationService.Close(this);

                _navigationService.Navigate<TrainingPlanListViewModel>();

                StartViewModel.CloseAndGoToTrainingPlanSelector = false;
                Instance = null;
            }
        }

        /// <summary>
        /// Saves local settings and the user to local storage, then queues a RequestUpdateUserData
        /// on the background sync manager.
        /// </summary>
        public void SaveUserObject()
        {
            BravoLia.Runner.Commons.Models.LocalSettings.SaveLocalSettingsToLocalStorage();
            BravoLia.Runner.Commons.Models.Proxies.UserManager.SaveUserToLocalStorage();

            BackgroundSyncManager.Instance.Push(new RequestUpdateUserData());
        }

        //--------------------------------------------

        public bool IsPremium
        {
            get { return UserManager.Instance.User.IsPremium; }
        }

        public bool IsLiveActivity
        {
            // byValue
            get { return UserManager.Instance.User.Settings.LiveActivity && this._isLiveActivity; }
            set
            {
                this._isLiveActivity = value;

                // Only a premium user turning the toggle on stores true; every other case stores
                // false. A non-premium user who turns it on is sent to PremiumViewModel, and the
                // getter still reads false because the setting stayed false.
                if (UserManager.Instance.User.IsPremium && value != false)
                {
                    UserManager.Instance.User.Settings.LiveActivity = value;
                }
                else
                {
                    UserManager.Instance.User.Settings.LiveActivity = false;

                    if (value == true)
                        _navigationService.Navigate<PremiumViewModel>();
                }

                RaisePropertyChanged(() => IsLiveActivity);
            }
        }

        private bool _isLiveActivity;

        public bool IsContdownRunning { get; set; }

        public int CountdownNumber { get; set; }

        public string CountdownString
        {
            get
            {
                // Returns an empty string at zero or below, so 3 gives "3" while 0 or -1 give "".
                return CountdownNumber > 0 ? CountdownNumber.ToString() : "";
            }
        }

        public bool ForceStart { get; set; } = false;

        public bool Cancel { get; set; } = false;

        //--------------------------------------------

        public MvxCommand BeginCommand
        {
            get { return new MvxCommand(BeginCommandImplementation); }
        }

        public MvxCommand OpenWhatsappCommand
        {
            get { return new MvxCommand(OpenWhatsappCommandImplementation); }
        }

        public MvxCommand OpenFacebookCommand
        {
            get { return new MvxCommand(OpenFacebookCommandImplementation); }
        }

        public MvxCommand ShowPremiumCommand
        {
            get { return new MvxCommand(ShowPremiumCommandImplementation); }
        }

        //--------------------------------------------

        private void ShowPremiumCommandImplementation()
        {
            _navigationService.Navigate<PremiumViewModel>();
        }

        private void BeginCommandImplementation()
        {
            _navigationService.Close(this);

            _navigationService.Navigate<RunningViewModel>();
        }

        private async void OpenWhatsappCommandImplementation()
        {
            string shortUrl = await Proxy.GetShortLiveUrl();

            var lea = Mvx.IoCProvider.Resolve<ILaunchExternalApp>();
            // Without a short URL, the message carries only the localized text.
            if (shortUrl != null)
                lea.WhatsappSendMessage(this.SharedTextSource.GetText("String_LiveActivity_Whatsapp") + " " + shortUrl);
            else
                lea.WhatsappSendMessage(this.SharedTextSource.GetText("String_LiveActivity_Whatsapp") ?? "");

            PrinovoTelemetry.SendEvent("share", "startactivity", "whatsapp");
        }

        private async void OpenFacebookCommandImplementation()
        {
            string shortUrl = await Proxy.GetLiveUrl();

            var lea = Mvx.IoCProvider.Resolve<IFacebookManager>();
            // The link gets a shareTitle query value taken from the shared String_Language text.
            // Without a URL, a fixed address is shared instead.
            if (shortUrl != null)
                lea.ShareLinkContent(new System.Uri(shortUrl + "?shareTitle=" + this.SharedTextSource.GetText("String_Language")), "#prinovorunner");
            else
                lea.ShareLinkContent(new System.Uri("https://live-activity.example/"), "#prinovorunner");

            PrinovoTelemetry.SendEvent("share", "startactivity", "whatsapp");
        }
    }
}
