/*
 * Drives the side menu: the constructor builds a fixed list of GenericItem entries, each tagged
 * through ObjectModel with a private enum id and styled by the flags Bool1, Bool2 and Bool3. A tap
 * runs MenuClickCommand, which raises OnSelectedMenuItem and records the item; ViewModelNavigation
 * later reads that record, switches on the id to navigate or raise OnShowSupportPage, highlights
 * the item through _selectMenu and clears the record. The header card (name, email, profile
 * picture, premium text) is computed from UserManager and refreshed by EnsurePersonaCardIsLoaded,
 * which runs on resume and whenever a UserMessage arrives. A BackToHomeMessage moves the highlight
 * back to the first entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.ViewModels.Utilities;
using BravoLia.Runner.Commons.ViewModels.Messages;
using BravoLia.Runner.Commons.ViewModels.Settings;
using BravoLia.Runner.Commons.ViewModels.TrainingPlans;
using FFImageLoading.Transformations;

namespace BravoLia.Runner.Commons.ViewModels
{
    public class HamburgerMenuViewModel : BaseViewModel
    {

        /// <summary>
        /// A field initializer, so it is resolved from the IoC container before the constructor
        /// body uses it to build image paths.
        /// </summary>
        private readonly BravoLia.Runner.Commons.Abstractions.IDeviceInformation deviceInformation = MvvmCross.Mvx.IoCProvider.Resolve<Abstractions.IDeviceInformation>();
        public HamburgerMenuViewModel(IMvxNavigationService navigationService) : base("MainPage.json")
        {
            _navigationService = navigationService;
            // The tokens are kept in fields because an MvvmCross messenger subscription ends once
            // its token is garbage collected; dropping them would stop these handlers from firing.
            _userMessageToken = MvvmCross.Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<UserMessage>(OnUserMessage);
            _backMessageToken = MvvmCross.Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<BackToHomeMessage>(OnBackToHomeMessage);

            // The dashboard is added first, and OnBackToHomeMessage relies on this by selecting
            // the list's first entry; it starts with Bool2 set, matching the state _selectMenu
            // gives the selected item.
            _menuItems.Add(new GenericItem { ObjectModel = hamburgherMenuIds.MENU_DASHBOARD, String1 = SharedTextSource.GetText("String_home").ToLower(), Image1 = deviceInformation.ImageRepositoryBasePath + "/HamburgerMenu/menu_home_300.png", Bool1 = false, Bool2 = true });

            _menuItems.Add(new GenericItem { ObjectModel = hamburgherMenuIds.MENU_MANUALACTIVITY, String1 = TextSource.GetText("String_ManualActivity").ToLower(), Image1 = deviceInformation.ImageRepositoryBasePath + "/HamburgerMenu/menu_manualactivity_300.png", Bool1 = true });

            _menuItems.Add(new GenericItem { ObjectModel = hamburgherMenuIds.MENU_DIARY, String1 = TextSource.GetText("String_Diary").ToLower(), Image1 = deviceInformation.ImageRepositoryBasePath + "/HamburgerMenu/menu_activitylist_300.png", Bool1 = true });

            _menuItems.Add(new GenericItem { ObjectModel = hamburgherMenuIds.MENU_TRAININGPLAN, String1 = TextSource.GetText("String_TrainingPlan").ToLower(), Image1 = deviceInformation.ImageRepositoryBasePath + "/HamburgerMenu/menu_training_plan_300.png", Bool1 = true });


            _menuItems.Add(new GenericItem { ObjectModel = hamburgherMenuIds.MENU_STATS, String1 = TextSource.GetText("String_Statistics").ToLower(), Image1 = deviceInformation.ImageRepositoryBasePath + "/HamburgerMenu/menu_reports_300.png", Bool1 = true });

            // String2 holds a copy of PremiumInformation taken here; it does not follow later
            // changes until _refreshPremiumInformation copies the text again.
            _menuItems.Add(new GenericItem { ObjectModel = hamburgherMenuIds.MENU_PREMIUM, String1 = TextSource.GetText("String_Premium").ToLower(), Image1 = deviceInformation.ImageRepositoryBasePath + "/HamburgerMenu/menu_premium_300.png", String2 = PremiumInformation, Bool1 = false, Bool2 = false, Bool3 = true });

            _menuItems.Add(new GenericItem { ObjectModel = hamburgherMenuIds.MENU_SETTINGS, String1 = TextSource.GetText("String_Settings").ToLower(), Image1 = deviceInformation.ImageRepositoryBasePath + "/HamburgerMenu/menu_settings_300.png", Bool1 = true });

            _menuItems.Add(new GenericItem { ObjectModel = hamburgherMenuIds.MENU_GPSUSERGUIDE, String1 = TextSource.GetText("String_GPSUserGuide").ToLower(), Image1 = deviceInformation.ImageRepositoryBasePath + "/HamburgerMenu/menu_settings_300.png", Bool1 = true });

            _menuItems.Add(new GenericItem { ObjectModel = hamburgherMenuIds.MENU_SUPPORT, String1 = TextSource.GetText("String_Support").ToLower(), Image1 = deviceInformation.ImageRepositoryBasePath + "/HamburgerMenu/menu_support_300.png", Bool1 = true });

            _menuItems.Add(new GenericItem { ObjectModel = hamburgherMenuIds.MENU_ABOUT, String1 = TextSource.GetText("String_About").ToLower(), Image1 = deviceInformation.ImageRepositoryBasePath + "/HamburgerMenu/menu_about_300.png", Bool1 = true });
        }

        /// <summary>
        /// Only identifies entries; the display order comes from the order of the Add calls above,
        /// not from this declaration order.
        /// </summary>
        private enum hamburgherMenuIds
        {
            MENU_DASHBOARD,
            MENU_MANUALACTIVITY,
            MENU_DIARY,
            MENU_SETTINGS,
            MENU_GPSUSERGUIDE,
            MENU_TRAININGPLAN,
            MENU_PREMIUM,
            MENU_STATS,
            MENU_SUPPORT,
            MENU_ABOUT
        }

        /// <summary>
        /// Each read builds a new command object, so a binding that reads the property twice
        /// receives two different instances.
        /// </summary>
        public MvxCommand GoToUserSettingsCommand
        {
            get { return new MvxCommand(_goToUserSettingsCommandImplementation); }
        }

        public MvxCommand<int> ResumeCommand
        {
            get { return new MvxCommand<int>(ResumeCommandImplementation); }
        }

        public MvxCommand<GenericItem> MenuClickCommand
        {
            get { return new MvxCommand<GenericItem>(MenuClickCommandImplementation); }
        }

        /// <summary>
        /// Signed-in users go straight to user settings; others see the sign-in prompt with a "not
        /// now" option and the settings type name as the page to open next. The menu-closed event
        /// fires right after navigation starts, without waiting for it to finish.
        /// </summary>
        private void _goToUserSettingsCommandImplementation()
        {
            if (UserManager.Instance.IsAuthenticated)
               _navigationService.Navigate<UserSettingsViewModel>();
            else
                _navigationService.Navigate<AskCloudViewModel, SignInParameters>(new SignInParameters() { ShowNotNow = true, NextViewModelTypeName = typeof(UserSettingsViewModel).FullName });

            OnSelectedMenuItem?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The delay is in milliseconds before the card reload; for example, Execute(500) waits
        /// half a second, and the default 0 reloads almost at once.
        /// </summary>
        private async void ResumeCommandImplementation(int taskdelay = 0)
        {
            await Task.Delay(taskdelay);
            await EnsurePersonaCardIsLoaded();
        }

        /// <summary>
        /// The event is raised before the selection is stored, so a handler that calls
        /// ViewModelNavigation synchronously still sees the previous SelectedMenuItem.
        /// </summary>
        private void MenuClickCommandImplementation(GenericItem selected)
        {
            OnSelectedMenuItem?.Invoke(this, EventArgs.Empty);
            SelectedMenuItem = selected;
        }

        private GenericItem SelectedMenuItem;
  
        /// <summary>
        /// Signed in: FirstName, or an empty string when it is null. Signed out: FirstName if
        /// present, otherwise the localized not-authenticated default.
        /// </summary>
        public string UserDisplayName
        {
            get
            {
                return UserManager.Instance.IsAuthenticated
                    ? UserManager.Instance.User.FirstName ?? ""
                    : string.IsNullOrEmpty(UserManager.Instance.User.FirstName) ? SharedTextSource.GetText("String_UserNotAuthenticatedDisplayNameDefaultValue") : UserManager.Instance.User.FirstName;
            }
        }

        /// <summary>
        /// Signed in: Email, or "-" when it is null. Signed out: the email default text when
        /// FirstName is empty, otherwise the display-name default text.
        /// </summary>
        public string UserEmail
        {
            get
            {
                return UserManager.Instance.IsAuthenticated
                    ? UserManager.Instance.User.Email ?? "-"
                    : string.IsNullOrEmpty(UserManager.Instance.User.FirstName) ? SharedTextSource.GetText("String_UserNotAuthenticatedEmailDefaultValue") : SharedTextSource.GetText("String_UserNotAuthenticatedDisplayNameDefaultValue");
            }
        }

        /// <summary>
        /// Three cases: a premium user sees the "until" text with the due date in short date form
        /// for the current culture; a non-premium user with a due date sees the subscribe text; one
        /// with no due date sees the free-try text. The first case reads PremiumDueDate.Value, so
        /// it expects a date whenever IsPremium is true.
        /// </summary>
        public string PremiumInformation
        {
            get
            {
                if (BravoLia.Runner.Commons.Models.Proxies.UserManager.Instance.User.IsPremium)
                {
                    return string.Format(SharedTextSource.GetText("String_PremiumUntil"), BravoLia.Runner.Commons.Models.Proxies.UserManager.Instance.User.PremiumDueDate.Value.ToString("d"));
                } else
                {

                    if (BravoLia.Runner.Commons.Models.Proxies.UserManager.Instance.User.PremiumDueDate.HasValue)
                    {
                        return SharedTextSource.GetText("String_Subscribe");
                    }
                    else
                    {
                        return SharedTextSource.GetText("String_FreeTry");
                    }
                }
            }
        }

        private string _userprofilepicture;
        public string UserProfilePicture
        {
            get
            {
                return _userprofilepicture;
            }
            set
            {
                SetProperty(ref _userprofilepicture, value);
            }
        }

        /// <summary>
        /// The circle transformation makes FFImageLoading draw the profile picture as a circle; the
        /// list is created once and exposed read-only.
        /// </summary>
        private List<FFImageLoading.Work.ITransformation> imageTransformations = new List<FFImageLoading.Work.ITransformation>() { new CircleTransformation() };
        public List<FFImageLoading.Work.ITransformation> ImageTransformations
        {
            get
            {
                return imageTransformations;
            }
        }

        private List<GenericItem> _menuItems = new List<GenericItem>();
        public List<GenericItem> MenuItems
        {
            get
            {
                return _menuItems;
            }
            set
            {
                SetProperty(ref _menuItems, value);
            }
        }

        /// <summary>
        /// The profile picture is fetched only when requested; the name and email are computed
        /// properties, so raising their change events is how bindings reread them. The method
        /// always returns true.
        /// </summary>
        public async Task<bool> EnsurePersonaCardIsLoaded(bool loadprofilepicture = true)
        {
            if (loadprofilepicture)
                UserProfilePicture = await UserManager.Instance.GetCurrentProfilePicture();

            await RaisePropertyChanged(() => UserDisplayName);
            await RaisePropertyChanged(() => UserEmail);

            _refreshPremiumInformation();

            return true;
        }

        public void ViewModelNavigation()
        {
            if (SelectedMenuItem != null)
            {
                // ObjectModel holds the boxed enum set in the constructor, so this cast unboxes it
                // directly.
                switch ((hamburgherMenuIds)SelectedMenuItem.ObjectModel)
                {
                    case hamburgherMenuIds.MENU_DASHBOARD:
                        _navigationService.Navigate<MainPageViewModel>();
                        break;
                    case hamburgherMenuIds.MENU_MANUALACTIVITY:
                        _navigationService.Navigate<FitnessActivityEditActivityViewModel, FitnessActivityEditActivityViewModelParameters>(new FitnessActivityEditActivityViewModelParameters() { NewActivity = true });
                        // Clearing the selection here makes the _selectMenu call below receive
                        // null and return, so the highlight stays on the previous page. The
                        // training plan, premium and support entries do the same.
                        SelectedMenuItem = null;
                        break;
                    case hamburgherMenuIds.MENU_DIARY:
                        _navigationService.Navigate<MainListViewModel>();
                        break;
                    case hamburgherMenuIds.MENU_SETTINGS:
                        _navigationService.Navigate<SettingsViewModel>();
                        break;
                    case hamburgherMenuIds.MENU_GPSUSERGUIDE:
                        _navigationService.Navigate<MainGpsUserGuideViewModel>();
                        break;
                    case hamburgherMenuIds.MENU_TRAININGPLAN:
                        // A user with an active plan opens its calendar; otherwise the plan list
                        // opens so one can be chosen.
                        if (BravoLia.Runner.Commons.Models.Proxies.UserManager.Instance.CurrentTrainingPlan != null)
                            _navigationService.Navigate<TrainingPlanCalendarViewModel>();
                        else
                            _navigationService.Navigate<TrainingPlanListViewModel>();
                        SelectedMenuItem = null;
                        break;
                    case hamburgherMenuIds.MENU_PREMIUM:
                        _navigationService.Navigate<PremiumViewModel>();
                        SelectedMenuItem = null;
                        break;
                    case hamburgherMenuIds.MENU_STATS:
                        _navigationService.Navigate<ReportingViewModel>();
                        break;
                    case hamburgherMenuIds.MENU_SUPPORT:
                        // Support navigates nowhere; the view handles it through this event.
                        OnShowSupportPage?.Invoke();
                        SelectedMenuItem = null;
                        break;
                    case hamburgherMenuIds.MENU_ABOUT:
                        _navigationService.Navigate<MainAboutViewModel>();
                        break;
                }
                _selectMenu(SelectedMenuItem);
            }

            // Always cleared, so a repeated call without a new tap does nothing.
            SelectedMenuItem = null;
        }

        private readonly IMvxNavigationService _navigationService;


        private readonly MvxSubscriptionToken _userMessageToken;
        /// <summary>
        /// A connection event also reloads the profile picture; any other user message only
        /// refreshes the text fields.
        /// </summary>
        private async void OnUserMessage(UserMessage msg)
        {
            if (msg.connectionEvent)
                await EnsurePersonaCardIsLoaded();
            else
                await EnsurePersonaCardIsLoaded(false);
        }

        private readonly MvxSubscriptionToken _backMessageToken;
        private void OnBackToHomeMessage(BackToHomeMessage msg)
        {
            _selectMenu(_menuItems.FirstOrDefault());
        }

        /// <summary>
        /// The premium entry always keeps its own styling (Bool3) and is never highlighted; the
        /// entry whose id matches gets Bool2 and every other entry gets Bool1. For example,
        /// selecting Diary sets Bool2 on Diary, Bool3 on Premium and Bool1 on the other eight.
        /// Errors are logged and not passed on.
        /// </summary>
        private void _selectMenu(GenericItem selected)
        {
            try
            {
                if (selected == null)
                    return;

                foreach (GenericItem a in _menuItems)
                {
                    if ((hamburgherMenuIds)a.ObjectModel == hamburgherMenuIds.MENU_PREMIUM)
                    {
                        a.Bool1 = false;
                        a.Bool2 = false;
                        a.Bool3 = true;
                    }
                    else if ((int)a.ObjectModel == (int)selected.ObjectModel)
                    {
                        a.Bool1 = false;
                        a.Bool2 = true;
                        a.Bool3 = false;
                    } else
                    {
                        a.Bool1 = true;
                        a.Bool2 = false;
                        a.Bool3 = false;
                    }
                }

                // MenuItems is a plain List with no collection notifications, so a change event
                // for the whole property tells bound lists to refresh.
                RaisePropertyChanged(() => MenuItems);
            } catch (Exception e)
            {
                Models.Utilities.PrinovoLogger<HamburgerMenuViewModel>.Trace(e.ToString());
                return;
            }
        }

        /// <summary>
        /// Premium status can change after the constructor copied its text, so the current text is
        /// copied again into the premium entry's String2 and the list is announced as changed.
        /// </summary>
        private void _refreshPremiumInformation()
        {
            RaisePropertyChanged(() => PremiumInformation);
            GenericItem t = MenuItems.Where(a => (hamburgherMenuIds)a.ObjectModel == hamburgherMenuIds.MENU_PREMIUM).FirstOrDefault();
            t.String2 = PremiumInformation;
            RaisePropertyChanged(() => MenuItems);
        }

        public delegate void SelectedMenuItemEventHandler(object sender, EventArgs e);
        public event SelectedMenuItemEventHandler OnSelectedMenuItem;

        public delegate void ShowAppSupportPageEventHandler();
        public event ShowAppSupportPageEventHandler OnShowSupportPage;
    }
}
