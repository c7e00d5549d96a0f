/*
 * Summarises the heart rate monitor and step sensor chosen in LocalSettings for the start screen.
 * Each device shows its stored name and an image path built from its stored type. When a device is
 * switched off or its fields are empty, it falls back to the translated name and image of the None
 * equipment. EmptyListVisible stands in with a single placeholder when neither device shows.
 * Values are read live from settings, so RefreshUI must be called after they change, and
 * EditCommand opens AccessoriesSettingsViewModel.
 */
using BravoLia.Commons.Abstractions;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.Models.CloudSync;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.ViewModels.Settings;
using BravoLia.Runner.Commons.ViewModels.Utilities;
using MvvmCross;
using MvvmCross.Commands;

using MvvmCross.Navigation;

namespace BravoLia.Runner.Commons.ViewModels
{
    public class StartSelectWearablesViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;

        public StartSelectWearablesViewModel(IMvxNavigationService navigationService) : base("MainPage.json")
        {
            _navigationService = navigationService;
        }

        #region Methods

        /// <summary>
        /// EmptyListVisible is derived from the two visibility flags, so it must be raised together
        /// with them whenever a device setting changes.
        /// </summary>
        public void RefreshUI()
        {
            RaisePropertyChanged(() => SelectedHeartRateText);
            RaisePropertyChanged(() => SelectedHeartRateImage);

            RaisePropertyChanged(() => SelectedStepSensorText);
            RaisePropertyChanged(() => SelectedStepSensorImage);

            RaisePropertyChanged(() => HeartRateVisible);
            RaisePropertyChanged(() => StepSensorVisible);
            RaisePropertyChanged(() => EmptyListVisible);
        }

        #endregion Methods

        #region Bindings

        /// <summary>
        /// Visibility needs both the on/off flag and a non-empty type; the name plays no part. A
        /// monitor that has a type but no name is still shown, labelled with the None text.
        /// </summary>
        public bool HeartRateVisible
        {
            get { return !string.IsNullOrEmpty(LocalSettings.Instance.HeartRateMonitorType) && LocalSettings.Instance.HeartRateMonitor; }
        }

        public string SelectedHeartRateText
        {
            get
            {
                if (!string.IsNullOrEmpty(LocalSettings.Instance.HeartRateMonitorName) && LocalSettings.Instance.HeartRateMonitor)
                    return LocalSettings.Instance.HeartRateMonitorName;
                else
                    return EquipmentType.GetEquipmentTypeByInternalName("None").TraslatedName;
            }
        }

        // ByValue
        public string SelectedHeartRateImage
        {
            get
            {
                // Given the base path P and a stored type T, this gives P/HeartMonitors/T.png. A
                // device that is off or has no type gets P/Equipments/None.png.
                if (!string.IsNullOrEmpty(LocalSettings.Instance.HeartRateMonitorType) && LocalSettings.Instance.HeartRateMonitor)
                    return deviceInformation.ImageRepositoryBasePath + "/HeartMonitors/" + LocalSettings.Instance.HeartRateMonitorType + ".png";
                else
                    return deviceInformation.ImageRepositoryBasePath + "/Equipments/None.png";
            }
        }

        public bool StepSensorVisible
        {
            get { return !string.IsNullOrEmpty(LocalSettings.Instance.StepSensorMonitorType) && LocalSettings.Instance.StepSensorMonitor; }
        }

        public string SelectedStepSensorText
        {
            get
            {
                if (LocalSettings.Instance.StepSensorMonitor && !string.IsNullOrEmpty(LocalSettings.Instance.StepSensorMonitorName))
                    return LocalSettings.Instance.StepSensorMonitorName;
                else
                    return EquipmentType.GetEquipmentTypeByInternalName("None").TraslatedName;
            }
        }

        // ByValue
        public string SelectedStepSensorImage
        {
            get
            {
                // Follows the same rule as the heart rate image under the StepSensors folder. The
                // two checks are written in the opposite order, but the result is the same.
                if (LocalSettings.Instance.StepSensorMonitor && !string.IsNullOrEmpty(LocalSettings.Instance.StepSensorMonitorType))
                    return deviceInformation.ImageRepositoryBasePath + "/StepSensors/" + LocalSettings.Instance.StepSensorMonitorType + ".png";
                else
                    return deviceInformation.ImageRepositoryBasePath + "/Equipments/None.png";
            }
        }

        // No binding
        public string EmptyListImage
        {
            get
            {
                // Uses the same None.png path that both devices fall back to.
                return deviceInformation.ImageRepositoryBasePath + "/Equipments/None.png";
            }
        }

        public string EmptyListText
        {
            get
            {
                return EquipmentType.GetEquipmentTypeByInternalName("None").TraslatedName;
            }
        }

        /// <summary>
        /// True only when both flags above are false, whether because a device is switched off or
        /// because it was stored without a type.
        /// </summary>
        public bool EmptyListVisible
        {
            get
            {
                return !this.HeartRateVisible && !this.StepSensorVisible;
            }
        }

        public MvxCommand EditCommand
        {
            get { return new MvxCommand(EditCommandImplementation); }
        }

        private void EditCommandImplementation()
        {
            _navigationService.Navigate<AccessoriesSettingsViewModel>();
        }

        // No binding
        IDeviceInformation deviceInformation = Mvx.IoCProvider.Resolve<IDeviceInformation>();

        #endregion
    }
}
