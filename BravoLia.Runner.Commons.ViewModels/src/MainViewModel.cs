/*
 * Acts as the app's top-level navigation view model: when the frame loads it opens the main page
 * and broadcasts a back-to-home message, and it also exposes onboarding and menu navigation.
 * Onboarding is shown when the stored onboarding value differs from the device's current major
 * version. The two topic methods read the same premium flag and display language. As a result, the
 * unsubscribe list holds every language-specific topic except the one the subscribe list returns.
 */
using System.Collections.Generic;
using System.Linq;
using BravoLia.Commons.Abstractions;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.ViewModels.Messages;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BravoLia.Runner.Commons.ViewModels
{
    public class MainViewModel : MvxViewModel
    {
        private readonly IMvxMessenger _messenger;
        private readonly IMvxNavigationService _navigationService;

        /// <summary>
        /// The messenger is resolved from the IoC container rather than injected, so it must be
        /// registered before this view model is constructed.
        /// </summary>
        public MainViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
        }

        public string ViewModelString => "Dude, I am a message coming from the MainViewModel!!!!";
        public string CurrentUserEmail => UserManager.Instance.User.Email;

        public MvxCommand FrameLoadedCommand => new MvxCommand(FrameLoadedCommandImplementation);

        private void FrameLoadedCommandImplementation()
        {
            ShowRootPage();
        }

        /// <summary>
        /// Returns true only when it started navigation to onboarding. For example, stored "3" with
        /// current "4" navigates and returns true, while a blank current version returns false
        /// without navigating.
        /// </summary>
        public bool Onboarding()
        {
            var dv = Mvx.IoCProvider.Resolve<IDeviceInformation>();

            if (string.IsNullOrWhiteSpace(dv.CurrentMajorVersion))
                return false;

            if (string.IsNullOrEmpty(LocalSettings.Instance.OnboardingShown) || LocalSettings.Instance.OnboardingShown != dv.CurrentMajorVersion)
            {
                _navigationService.Navigate<OnBoardingViewModel>();
                return true;
            }

            return false;
        }

        public void ShowMenu()
        {
            _navigationService.Navigate<HamburgerMenuViewModel>();
        }

        public void ShowRootPage()
        {
            _navigationService.Navigate<MainPageViewModel>();
            _messenger.Publish(new BackToHomeMessage(this));
        }

        public string[] RetriveNotificationTopicsToSubscribe()
        {
            var lm = Mvx.IoCProvider.Resolve<ILanguageManager>();

            var lst = new List<string>
            {
                "alldevices"
            };
            if (UserManager.Instance.User.IsPremium)
                lst.Add($"premium-{lm.GetDisplayLanguage()}");
            else
                lst.Add($"nopremium-{lm.GetDisplayLanguage()}");
            return lst.ToArray();
        }

        /// <summary>
        /// Example: with supported languages en and fr, a premium user on en gets test, all,
        /// nopremium-en, premium-fr and nopremium-fr. If the display language is not among the
        /// supported ones, nothing is removed.
        /// </summary>
        public string[] RetriveNotificationTopicsToUnsubscribe()
        {
            var lm = Mvx.IoCProvider.Resolve<ILanguageManager>();

            var lst = new List<string>
                {"test", "all"};
            foreach (var item in lm.GetSupportedDisplayLanguages())
            {
                lst.Add($"premium-{item}");
                lst.Add($"nopremium-{item}");
            }

            if (UserManager.Instance.User.IsPremium)
                lst.Remove($"premium-{lm.GetDisplayLanguage()}");
            else
                lst.Remove($"nopremium-{lm.GetDisplayLanguage()}");
            return lst.ToArray();
        }
    }
}
