/*
 * Binds device-level settings to LocalSettings.Instance and forwards screen-lock, offline-maps and
 * location actions to the platform through IDeviceInformation. The toggles read their values back
 * from LocalSettings, so the view shows what is stored. The commands open the privacy policy page
 * or the device's own settings screens.
 */
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.WebBrowser;

namespace BravoLia.Runner.Commons.ViewModels.Settings
{
    public class DeviceSettingsViewModel : BaseViewModel
    {
        /// <summary>
        /// Resolved from the IoC container during field initialization, before the constructor
        /// runs.
        /// </summary>
        IDeviceInformation device = Mvx.IoCProvider.Resolve<IDeviceInformation>();

        public DeviceSettingsViewModel() : base("Settings.json")
        {
        }

        public bool PreventLockScreen
        {
            get => LocalSettings.Instance.PreventLockScreen;
            // Applies the display request to the device first, then stores the choice and notifies
            // the view.
            set
            {
                if (value)
                    device.DisplayRequestRequestActive();
                else
                    device.DisplayRequestRequestRelease();
                LocalSettings.Instance.PreventLockScreen = value;
                RaisePropertyChanged(() => PreventLockScreen);
            }
        }

        public bool DebugMode
        {
            get => LocalSettings.Instance.DebugMode;
            set
            {
                LocalSettings.Instance.DebugMode = value;
                RaisePropertyChanged(() => DebugMode);
            }
        }

        public bool DebugShowOnboarding
        {
            // True while the stored onboarding marker differs from the current major version.
            // Setting false stores that version; setting true stores an empty string so they
            // differ again. Example: current "4" and stored "4" give false; after setting true,
            // stored "" gives true.
            get => LocalSettings.Instance.OnboardingShown != device.CurrentMajorVersion;
            set
            {
                if (!value)
                {
                    LocalSettings.Instance.OnboardingShown = device.CurrentMajorVersion;
                }
                else
                {
                    LocalSettings.Instance.OnboardingShown = "";
                }
            }
        }

        public MvxCommand PrivacyPolicyCommand
        {
            get { return new MvxCommand(PrivacyPolicyCommandImplementation); }
        }

        public MvxCommand DownloadOffLineMapsCommand
        {
            get { return new MvxCommand(DownloadOffLineMapsCommandImplementation); }
        }

        public MvxCommand AccessLocationCommand
        {
            get { return new MvxCommand(AccessLocationCommandImplementation); }
        }

        private void PrivacyPolicyCommandImplementation()
        {
            // The page address is read from SharedTextSource, not from this view model's own text
            // source.
            Mvx.IoCProvider.Resolve<IMvxWebBrowserTask>().ShowWebPage(SharedTextSource.GetText("String_PrinovoPrivacyPolicyWebUrl"));
        }

        private void DownloadOffLineMapsCommandImplementation()
        {
            var device = Mvx.IoCProvider.Resolve<IDeviceInformation>();
            device.RedirectToOfflineMapsSettings();
        }

        private void AccessLocationCommandImplementation()
        {
            var device = Mvx.IoCProvider.Resolve<IDeviceInformation>();
            device.RedirectToAccessLocationSettings();
        }
    }
}
