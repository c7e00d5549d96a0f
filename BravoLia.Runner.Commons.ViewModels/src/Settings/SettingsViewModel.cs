/*
 * Backs the settings menu. It builds a list of GenericItem rows whose Integer1 code selects the
 * page to open, and ClickCommand dispatches on that code through the navigation service, sending
 * unauthenticated users to sign-in and non-premium users to the premium page where needed.
 * rebuildmenu builds the menu on Start. RefreshUI rebuilds it after first loading the profile
 * picture that the user row shows, and runs on OnResume and on any UserMessage flagged as a
 * connection event. Row texts and visibility are read from the shared UserManager.Instance state
 * each time the menu is rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BravoLia.Runner.Commons.ViewModels.Messages;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Commands;
using BravoLia.Runner.Commons.Models.Proxies;
using System.Resources;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using BravoLia.Runner.Commons.ViewModels.Services;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Commons.Models;
using MvvmCross.Navigation;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.ViewModels.Utilities;
using Point = System.Drawing.Point;
using FFImageLoading.Work;
using FFImageLoading.Transformations;
using BravoLia.Runner.Commons.Models.CloudSync;
using static BravoLia.Runner.Commons.ViewModels.Activities.CreateActivityViewModel;
using static BravoLia.Runner.Commons.ViewModels.Services.TextServices;

namespace BravoLia.Runner.Commons.ViewModels.Settings
{
    public class SettingsViewModel : BaseViewModel
    {
        private enum Pages
        { 
                SETTINGS_PREMIUM=0,
                SETTINGS_USER=1,
                SETTINGS_SHARE=2,
                SETTINGS_AUDIO=3,
                SETTINGS_MUSIC=4,
                SETTINGS_ACCESSORIES=5,
            SETTINGS_CHANGEPASSWORD=6,
            SETTINGS_DEVICE=7,
                SETTINGS_EDITINTERVALS = 8

        }
        #region properties
            private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// Kept in a field because MvvmCross messenger subscriptions are weak by default and end
        /// once their token is garbage-collected; without it OnUserMessage could stop being called.
        /// </summary>
        private readonly MvxSubscriptionToken _userMessageToken;
        private readonly IDeviceInformation _deviceInformation;


        /// <summary>
        /// Profile image for the signed-in user row; it stays null until RefreshUI has loaded it,
        /// so the menu built by Start uses it before any load has run.
        /// </summary>
        private string UserProfilePicture;
        #endregion
        #region views
        private ObservableCollection<GenericItem> _settingsItems;
        public string ViewModelTitle { get => TextSource.GetText("String_Settings"); }

        /// <summary>
        /// Premium users get the premium-until text filled with PremiumDueDate in the current
        /// culture's short date pattern ("d"), so IsPremium relies on a due date being set;
        /// otherwise, an existing due date selects the subscribe text and no due date selects the
        /// free-trial text.
        /// </summary>
        public string PremiumInformation
        {
            get
            {
                if (UserManager.Instance.User.IsPremium)
                    return String.Format(SharedTextSource.GetText("String_PremiumUntil"), UserManager.Instance.User.PremiumDueDate.Value.ToString("d"));
                else
                    if (UserManager.Instance.User.PremiumDueDate.HasValue)
                    return SharedTextSource.GetText("String_Subscribe");
                else
                    return SharedTextSource.GetText("String_FreeTry");
            }
        }

        public ObservableCollection<GenericItem> SettingsItems
        {
            get => _settingsItems;
            set => SetProperty(ref _settingsItems, value);
        }

        private GenericItem _selectedItem;
        public GenericItem SelectedItem
        {
            get => _selectedItem;
            set => SetProperty(ref _selectedItem, value);
        }


        #endregion  
        #region binding fields
        public bool UserIsConnected => UserManager.Instance.IsAuthenticated;

        /// <summary>
        /// Authenticated users see their email, or "-" when it is null; others see one of two
        /// localized defaults, chosen by whether FirstName is null or empty.
        /// </summary>
        public string UserEmail => (UserManager.Instance.IsAuthenticated) ? (UserManager.Instance.User.Email ?? "-") : ((string.IsNullOrEmpty(UserManager.Instance.User.FirstName)) ? SharedTextSource.GetText("String_UserNotAuthenticatedEmailDefaultValue") : SharedTextSource.GetText("String_UserNotAuthenticatedDisplayNameDefaultValue"));
        /// <summary>
        /// A null LastName becomes empty, so first name F, no last name and email E yield "F  - E"
        /// with two spaces.
        /// </summary>
        public string UserFullName => UserManager.Instance.User.FirstName + " " + (UserManager.Instance.User.LastName ?? string.Empty) + " - " + UserManager.Instance.User.Email;
        #endregion

        #region constructors and destructors
        /// <summary>
        /// Device information and the messenger are resolved from the IoC container here, so both
        /// must be registered before this view model is created.
        /// </summary>
        public SettingsViewModel(IMvxNavigationService navigationService) : base("Settings.json")
        {
            _navigationService = navigationService;
            _deviceInformation = MvvmCross.Mvx.IoCProvider.Resolve<IDeviceInformation>();
            _userMessageToken = MvvmCross.Mvx.IoCProvider.Resolve<IMvxMessenger>()
                   .Subscribe<UserMessage>(OnUserMessage);

        }
        #endregion

        #region commands
        /// <summary>
        /// A new command is built on every read of the property; its argument is the tapped row
        /// from SettingsItems.
        /// </summary>
        public MvxCommand<GenericItem> ClickCommand => new MvxCommand<GenericItem>(ClickCommandImplementation);
        private void ClickCommandImplementation(GenericItem selected)
        {
            // Integer1 codes match those set in rebuildmenu; a code with no case does nothing.
            switch (selected.Integer1)
            {
                case 1:
                    // Unauthenticated users are sent to the sign-in prompt with a not-now option,
                    // carrying the user settings type name as the page to continue to.
                    if(UserManager.Instance.IsAuthenticated)
                        _navigationService.Navigate<UserSettingsViewModel>();
                    else
                        _navigationService.Navigate<AskCloudViewModel, SignInParameters>(new SignInParameters()
                        {
                            ShowNotNow = true,
                            NextViewModelTypeName = typeof(UserSettingsViewModel).FullName
                        });
                    break;
                case 2:
                    _navigationService.Navigate<ShareSettingsViewModel>();
                    break;
                case 3:
                    _navigationService.Navigate<AudioSettingsViewModel>();
                    break;
                case 4:
                    _navigationService.Navigate<MusicSettingsViewModel>();
                    break;
                case 5:
                    _navigationService.Navigate<AccessoriesSettingsViewModel>();
                    break;
                case 6:
                    _navigationService.Navigate<ChangePasswordViewModel>();
                    break;
                case 7:
                    _navigationService.Navigate<DeviceSettingsViewModel>();
                    break;
                case 0:
                    // Same sign-in route as the user row, but without the not-now option and with
                    // the premium page as the next target.
                    if (UserManager.Instance.IsAuthenticated)
                        _navigationService.Navigate<PremiumViewModel>();
                    else
                        _navigationService.Navigate<AskCloudViewModel, SignInParameters>(new SignInParameters()
                        {
                            ShowNotNow = false,
                            NextViewModelTypeName = typeof(PremiumViewModel).FullName
                        });
                        break;
                case 8:
                    //interval training
                    if (!UserManager.Instance.IsAuthenticated)
                        _navigationService.Navigate<AskCloudViewModel, SignInParameters>(new SignInParameters()
                        { 
                            ShowNotNow = false, 
                            NextViewModelTypeName = "" 
                        });
                    else
                    {
                        // Signed-in users without premium are sent to the premium page instead of
                        // the interval list; rebuildmenu sets this row's Bool2 from the same
                        // IsPremium test.
                        if (!UserManager.Instance.User.IsPremium)
                            _navigationService.Navigate<PremiumViewModel>();
                        else
                            _navigationService.Navigate<IntervalTrainings.IntervalTrainingListViewModel>();
                    }
                    break;
            }
        }
        #endregion

        #region methods
        public override void Start()
        {
            rebuildmenu();
        }
        /// <summary>
        /// Saves local settings and the user to local storage, then queues a user data update for
        /// the background sync manager and starts it without waiting for it; because the method is
        /// async void, callers cannot await its completion.
        /// </summary>
        public async void SaveUserObject()
        {
            LocalSettings.SaveLocalSettingsToLocalStorage();
            UserManager.SaveUserToLocalStorage();

            BackgroundSyncManager.Instance.Push(new RequestUpdateUserData());
            BackgroundSyncManager.Instance.ExecuteAsync();
            await Task.Delay(0);
        }



        /// <summary>
        /// The picture is awaited before rebuildmenu because the signed-in user row copies
        /// UserProfilePicture when it is created.
        /// </summary>
        private async Task RefreshUI()
        {
            UserProfilePicture = await UserManager.Instance.GetCurrentProfilePicture();

            rebuildmenu();
            await RaisePropertyChanged(() => SettingsItems);
        }
        private async void OnUserMessage(UserMessage msg)
        {
            // Only connection events refresh the menu; other user messages are ignored.
            if (msg.connectionEvent)
            {
                await RefreshUI();
            }
        }
        public async void OnResume()
        {
            // Runs the refresh on the calling main thread, since it replaces and fills the bound
            // collection.
            await RefreshUI();
        }
        /// <summary>
        /// Replaces the whole collection through the SettingsItems setter, then adds rows in
        /// display order: user, subscription, sharing, audio cues, interval training, heart rate,
        /// change password and device.
        /// </summary>
        private void rebuildmenu()
        {
            SettingsItems = new ObservableCollection<GenericItem>();


            // A signed-in user row shows the email and the loaded profile picture cropped to a
            // circle, with Bool1 false; the signed-out row uses the stock icon with Bool1 true,
            // like every other row.
            if (UserIsConnected)
                SettingsItems.Add(new GenericItem() { Integer1 = 1, String1 = TextSource.GetText("String_User"), String2 = TextSource.GetText("String_User_Subtitle"), String3 = UserManager.Instance.User.Email, Image1Transformations = new List<ITransformation>() { new CircleTransformation()}, Image1 = UserProfilePicture, Bool1 = false });
            else
                SettingsItems.Add(new GenericItem() { Integer1 = 1, String1 = TextSource.GetText("String_User"), String2 = TextSource.GetText("String_User_Subtitle"), Image1 = _deviceInformation.ImageRepositoryBasePath + "/Settings/settings_user.png", Bool1 = true });

            SettingsItems.Add(new GenericItem() { Integer1 = 0, String1 = TextSource.GetText("String_SubscriptionManage"), String2 = PremiumInformation, Image1 = _deviceInformation.ImageRepositoryBasePath + "/Settings/settings_premium.png", Bool1 = true });
            SettingsItems.Add(new GenericItem() { Integer1 = 2, String1 = TextSource.GetText("String_Sharing"), String2 = TextSource.GetText("String_Sharing_Subtitle"), Image1 = _deviceInformation.ImageRepositoryBasePath + "/Settings/settings_share.png", Bool1 = true });
            SettingsItems.Add(new GenericItem() { Integer1 = 3, String1 = TextSource.GetText("String_AudioCues"), String2 = TextSource.GetText("String_AudioCues_Subtitle"), Image1 = _deviceInformation.ImageRepositoryBasePath + "/Settings/settings_audiocue.png", Bool1 = true });
            // Bool2 is true for non-premium users, matching ClickCommand, which sends them to the
            // premium page from this row.
            SettingsItems.Add(new GenericItem() { Integer1 = 8, String1 = TextSource.GetText("String_IntervalTrainingTitle"), String2 = TextSource.GetText("String_IntervalTrainingDescription"), Image1 = _deviceInformation.ImageRepositoryBasePath + "/Settings/settings_intervals.png", Bool1 = true, Bool2 = !UserManager.Instance.User.IsPremium});
            SettingsItems.Add(new GenericItem() { Integer1 = 5, String1 = TextSource.GetText("String_HeartRate"), String2 = TextSource.GetText("String_HeartRate_Subtitle"), Image1 = _deviceInformation.ImageRepositoryBasePath + "/Settings/settings_wearables.png", Bool1 = true });
            // The change-password row exists only for a connected user, so code 6 cannot be tapped
            // while signed out.
            if (UserIsConnected)
                SettingsItems.Add(new GenericItem() { Integer1 = 6, String1 = TextSource.GetText("String_ChangePassword"), String2 = TextSource.GetText("String_ChangePasswordDescription"), Image1 = _deviceInformation.ImageRepositoryBasePath + "/Settings/settings_changepassword.png", Bool1 = true });
            SettingsItems.Add(new GenericItem() { Integer1 = 7, String1 = TextSource.GetText("String_Device"), String2 = TextSource.GetText("String_Device_Subtitle"), Image1 = _deviceInformation.ImageRepositoryBasePath + "/Settings/settings_device.png", Bool1 = true });
        }
        #endregion
    }
}
