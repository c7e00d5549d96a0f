using System.Collections.Generic;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace BravoLia.Runner.Commons.ViewModels
{
    /// <summary>
    /// Introduction shown once per major version (MainViewModel.Onboarding): three pages about the
    /// app, then the privacy policy and terms, accepted with NextCommand.
    /// </summary>
    public class OnBoardingViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;

        public OnBoardingViewModel(IMvxNavigationService navigationService) : base("MainPage.json")
        {
            _navigationService = navigationService;

            // The view shows the accept button on the fourth page (index 3), the policy page.
            PagesCollection = new List<OnBoardingPageItem>
            {
                new OnBoardingPageItem { Title = TextSource.GetText("String_Intro_Title1"), Description = TextSource.GetText("String_Intro_Description1") },
                new OnBoardingPageItem { Title = TextSource.GetText("String_Intro_Title2"), Description = TextSource.GetText("String_Intro_Description2") },
                new OnBoardingPageItem { Title = TextSource.GetText("String_Intro_Title3"), Description = TextSource.GetText("String_Intro_Description3") },
                new OnBoardingPageItem { Title = string.Empty, Description = string.Empty }
            };
        }

        public List<OnBoardingPageItem> PagesCollection { get; }

        public MvxCommand NextCommand => new MvxCommand(NextCommandImplementation);

        /// <summary>
        /// Stores the major version the introduction was accepted for, so MainViewModel shows it
        /// again only after the next major version.
        /// </summary>
        private void NextCommandImplementation()
        {
            LocalSettings.Instance.OnboardingShown = Mvx.IoCProvider.Resolve<IDeviceInformation>().CurrentMajorVersion;
            LocalSettings.SaveLocalSettingsToLocalStorage();
            _navigationService.Close(this);
        }
    }
}
