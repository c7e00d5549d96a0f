/*
 * Backs the accessories settings screen. It builds pick lists of heart-rate monitors, step sensors
 * and maximum heart-rate values, and writes each choice straight into LocalSettings or the current
 * user. Start fills the step-sensor list from the saved sensor and the enumerator's mobile
 * sensors, then begins a BLE scan. The scan's update events add newly reported monitors to
 * HRDevices, and its timeout event tears the scan down and starts it again. The heart-rate and
 * step-sensor switches store false for non-premium users. The exit command stops the scan, unhooks
 * its handlers and then saves local settings and the user to local storage.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.Models.Utilities;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.WebBrowser;

namespace BravoLia.Runner.Commons.ViewModels.Settings
{
    public class AccessoriesSettingsViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private IBLEEnumerator _bleEnumerator;
        private ObservableCollection<GenericItem> _hrDevices;
        private ObservableCollection<GenericItem> _stepSensors;
        /// <summary>
        /// Fixed list for the maximum heart-rate picker: the "auto" entry with Integer1 -1, then
        /// 200 down to 50 bpm, 152 entries in all.
        /// </summary>
        private readonly ObservableCollection<GenericItem> _hrMax_values;
        private GenericItem _selectedStepSensor;
        private GenericItem _selectedHrDevice;
        /// <summary>
        /// Resolved from the IoC container when the object is built; its ImageRepositoryBasePath
        /// prefixes every item image path built here.
        /// </summary>
        private readonly IDeviceInformation deviceInformation =
            Mvx.IoCProvider.Resolve<IDeviceInformation>();
        public AccessoriesSettingsViewModel(IMvxNavigationService navigationService) : base("Settings.json")
        {
            _navigationService = navigationService;
            
            _hrMax_values = new ObservableCollection<GenericItem>();
            // The -1 value is what the SelectedHRMax setter tests to switch custom zones off, and
            // the entry must stay at index 0 because the getter returns _hrMax_values[0] in
            // automatic mode.
            _hrMax_values.Add(new GenericItem { Integer1 = -1, String1 = "auto" });
            // Counts down so higher values come first; for example i = 185 gives Integer1 185 and
            // the label "185bpm".
            for (var i = 200; i >= 50; i--)
                _hrMax_values.Add(new GenericItem { Integer1 = i, String1 = i + "bpm" });
        }
       /// <summary>
       /// Loads step sensors, then starts the heart-rate scan; a NullReferenceException from the
       /// scan setup is only traced, so base.Start still runs.
       /// </summary>
       public override async void Start()
        {
            _loadStepSensors();
            try
            {
                _refreshBleCommandImplementation();
            }
            catch (NullReferenceException)
            {
                PrinovoLogger<AccessoriesSettingsViewModel>.Trace("NullReferenceException in AccessoriesSettingsViewModel.Start");
            }
            base.Start();
        }

        public bool IsPremium => UserManager.Instance.User.IsPremium;
        #region HR

        /// <summary>
        /// A plain auto-property, so each change is announced by an explicit RaisePropertyChanged
        /// call where the scan starts or stops.
        /// </summary>
        public bool IsLoadingHRDevices { get; set; }

        public bool HeartRateEnabled
        {
            get => LocalSettings.Instance.HeartRateMonitor;
            set
            {
                // A non-premium user's value is stored as false, and the notification still fires
                // so a switch the view turned on is set back off.
                if (IsPremium) LocalSettings.Instance.HeartRateMonitor = value;
                else LocalSettings.Instance.HeartRateMonitor = false;
                RaisePropertyChanged(() => HeartRateEnabled);
            }
        }

        /// <summary>
        /// Asks the GPS service for barometer support on every read; nothing is cached.
        /// </summary>
        public bool BarometerDetected => Mvx.IoCProvider.Resolve<IGps>().IsBarometerSupported();

        public GenericItem SelectedHeartRateMonitor
        {
            // Derived from LocalSettings rather than _selectedHrDevice: it returns the item whose
            // type (String2) and name (String1) match the stored monitor, or null when none
            // matches.
            get => _hrDevices.Where(a => a.String2 == LocalSettings.Instance.HeartRateMonitorType && a.String1 == LocalSettings.Instance.HeartRateMonitorName)
                  .FirstOrDefault();
            set
            {
                _selectedHrDevice = value;
                // The "none" item has an empty String2, so choosing it, or null, clears the stored
                // type and name; this setter raises no change notification.
                if (_selectedHrDevice != null && _selectedHrDevice.String2 != "")
                {
                    LocalSettings.Instance.HeartRateMonitorType = _selectedHrDevice?.String2;
                    LocalSettings.Instance.HeartRateMonitorName = _selectedHrDevice?.String1;
                }
                else
                {
                    LocalSettings.Instance.HeartRateMonitorType = null;
                    LocalSettings.Instance.HeartRateMonitorName = null;
                }
            }
        }

        /// <summary>
        /// Replaced by a new collection each time the scan is set up, which is why the property
        /// change is raised after rebuilding.
        /// </summary>
        public ObservableCollection<GenericItem> HRDevices => _hrDevices;
        #endregion
        #region StepSensors
        public bool StepSensorEnabled
        {
            get => LocalSettings.Instance.StepSensorMonitor;
            set
            {
                if (IsPremium) LocalSettings.Instance.StepSensorMonitor = value;
                else LocalSettings.Instance.StepSensorMonitor = false;

                RaisePropertyChanged(() => StepSensorEnabled);
            }
        }

        public ObservableCollection<GenericItem> StepSensors => _stepSensors;

        public GenericItem SelectedStepSensor
        {
            get => _selectedStepSensor;
            set
            {
                _selectedStepSensor = value;
                // An empty String2 marks the "none" item, which clears the stored sensor instead.
                if (_selectedStepSensor != null && _selectedStepSensor.String2 != "")
                {
                    LocalSettings.Instance.StepSensorMonitorType = _selectedStepSensor?.String2;
                    LocalSettings.Instance.StepSensorMonitorName = _selectedStepSensor?.String1;
                    // Both lookups are null-conditional, so a missing enumerator or an unknown
                    // name just skips Initialize.
                    var current_step = Mvx.IoCProvider.Resolve<IStepSensorEnumerator>()
                        ?.GetStepSensorByName(LocalSettings.Instance.StepSensorMonitorName);
                    current_step?.Initialize();
                }
                else
                {
                    LocalSettings.Instance.StepSensorMonitorType = null;
                    LocalSettings.Instance.StepSensorMonitorName = null;
                }
            }
        }
        #endregion
        #region Settings
        public GenericItem SelectedHRMax
        {
            get
            {
                // With custom zones off the "auto" entry is returned; otherwise the entry whose
                // Integer1 equals MaxHeartRate, e.g. 185 gives "185bpm", or null for a value
                // outside 50 to 200.
                if(UserManager.Instance.User.Settings.HeartRateCustomZones == false) {
                    return _hrMax_values[0];
                }
                else
                {
                    return _hrMax_values.Where(a => a.Integer1 == UserManager.Instance.User.MaxHeartRate).FirstOrDefault();
                }
                
            }
            set
            {

                // Choosing "auto" only switches custom zones off and leaves MaxHeartRate
                // unchanged; any other entry switches them on and stores its bpm.
                if (value.Integer1 == -1)
                    UserManager.Instance.User.Settings.HeartRateCustomZones = false;
                else
                {
                    UserManager.Instance.User.Settings.HeartRateCustomZones = true;
                    UserManager.Instance.User.MaxHeartRate = value.Integer1;
                }
                
                // The four zone labels are raised so the view rereads them from the user after the
                // change.
                RaisePropertyChanged(() => Zone1Text);
                RaisePropertyChanged(() => Zone2Text);
                RaisePropertyChanged(() => Zone3Text);
                RaisePropertyChanged(() => Zone4Text);
            }
        }

        public ObservableCollection<GenericItem> HRMax_Values => _hrMax_values;

        /// <summary>
        /// For thresholds 120, 150 and 170 the four labels read "&lt;120bpm", "120-150bpm",
        /// "150-170bpm" and "&gt;170bpm".
        /// </summary>
        public string Zone1Text => $"<{UserManager.Instance.User.HRZone_Threshold1}bpm";
        public string Zone2Text =>
            $"{UserManager.Instance.User.HRZone_Threshold1}-{UserManager.Instance.User.HRZone_Threshold2}bpm";
        public string Zone3Text =>
            $"{UserManager.Instance.User.HRZone_Threshold2}-{UserManager.Instance.User.HRZone_Threshold3}bpm";
        public string Zone4Text =>
            $">{UserManager.Instance.User.HRZone_Threshold3}bpm";

        #endregion
        #region Commands
        /// <summary>
        /// Each read builds a new MvxCommand around the implementation method.
        /// </summary>
        public MvxCommand GoToPremiumPageCommand => new MvxCommand(GoToPremiumPageCommandImplementation);
        public MvxCommand GoToSupportedDevicesCommand =>
            new MvxCommand(GoToSupportedDevicesCommandImplementation);
        public MvxCommand OnExitCommand => new MvxCommand(OnExitCommandImplementation);
        #endregion
        #region ImplementationMethods
        private void GoToPremiumPageCommandImplementation()
        {
            _navigationService.Navigate<PremiumViewModel>();
        }
        private void GoToSupportedDevicesCommandImplementation()
        {
            // The page address comes from the shared text resource under this key.
            Mvx.IoCProvider.Resolve<IMvxWebBrowserTask>()
                  .ShowWebPage(SharedTextSource.GetText("String_PrinovoSupportedDevicesUrl"));
        }
        #region HR Methods
        private void OnExitCommandImplementation()
        {
            // The scan is stopped before saving so no further device can be added or selected
            // during the save.
            _stopRefreshBleCommandImplementation();
            LocalSettings.SaveLocalSettingsToLocalStorage();
            UserManager.SaveUserToLocalStorage();
        }
        private void _refreshBleCommandImplementation()
        {
            // Runs only while no enumerator is held, so a call during a scan does nothing; the
            // null check is reset by the stop method.
            if (_bleEnumerator == null)
            {
                IsLoadingHRDevices = true;
                RaisePropertyChanged(() => IsLoadingHRDevices);
                _bleEnumerator = Mvx.IoCProvider.Resolve<IBLEEnumerator>();
                _bleEnumerator.DeviceScanUpdate += _bleEnumerator_DeviceScanUpdate;
                _bleEnumerator.DeviceScanTimeout += _bleEnumerator_DeviceScanTimeout;
                _hrDevices = new ObservableCollection<GenericItem>();
                _hrDevices = new ObservableCollection<GenericItem>();
                // The "none" item goes first; its empty String2 is what the setter treats as
                // clearing the monitor.
                _hrDevices.Add(new GenericItem()
                {
                    String1 = TextSource.GetText("EQUIPMENT_NONE"),
                    String2 = "",
                    Image1 = deviceInformation.ImageRepositoryBasePath + "/Equipments/None.png",
                });
                // The saved monitor is listed before the scan so it shows even if it is never
                // reported; selecting it writes the same type and name back.
                if (!string.IsNullOrEmpty(LocalSettings.Instance.HeartRateMonitorType) && !string.IsNullOrEmpty(LocalSettings.Instance.HeartRateMonitorName))
                {
                    GenericItem device = new GenericItem()
                    {
                        String2 = LocalSettings.Instance.HeartRateMonitorType,
                        String1 = LocalSettings.Instance.HeartRateMonitorName,
                        Image1 = deviceInformation.ImageRepositoryBasePath +
                                 "/HeartMonitors/" + LocalSettings.Instance.HeartRateMonitorType + ".png",
                    };
                    _hrDevices.Add(device);
                    SelectedHeartRateMonitor = device;
                }
                RaisePropertyChanged(() => HRDevices);
                // The scan starts once the list is made, so a device that it reports at once is
                // added to the list shown, not to the one being replaced.
                _bleEnumerator.StartDeviceScan();
            }
        }
        private void _stopRefreshBleCommandImplementation()
        {
            // The loading flag is cleared even when no scan is held.
            IsLoadingHRDevices = false;
            RaisePropertyChanged(() => IsLoadingHRDevices);
            if (_bleEnumerator != null)
            {
                // Handlers are removed before StopDeviceScan so no update from this scan reaches
                // the list, and the enumerator is dropped so the next refresh passes its null
                // check.
                _bleEnumerator.DeviceScanUpdate -= _bleEnumerator_DeviceScanUpdate;
                _bleEnumerator.DeviceScanTimeout -= _bleEnumerator_DeviceScanTimeout;
                _bleEnumerator.StopDeviceScan();
                _bleEnumerator = null;
            }
        }
        private void _bleEnumerator_DeviceScanTimeout(object sender, EventArgs e)
        {
            // Each restart rebuilds HRDevices, so after a timeout only the "none" item, the saved
            // monitor and devices reported again are listed.
            _stopRefreshBleCommandImplementation();
            _refreshBleCommandImplementation();
        }

        private void _bleEnumerator_DeviceScanUpdate(object sender, string device)
        {
            // Blank names are skipped, and a name already listed as BLE is ignored, so repeated
            // reports of one device add it once.
            if (_hrDevices.Where(a => a.String2 == "BLE" && a.String1 == device).FirstOrDefault() == null && !string.IsNullOrWhiteSpace(device))
            {
                var d = new GenericItem()
                {
                    String2 = "BLE",
                    String1 = device,
                    Image1 = deviceInformation.ImageRepositoryBasePath + "/HeartMonitors/BLE.png",
                };
                _hrDevices.Add(d);
                // A newly found device becomes the selected and stored monitor only when none is
                // stored yet, so a saved monitor is kept.
                if (string.IsNullOrEmpty(LocalSettings.Instance.HeartRateMonitorType) || string.IsNullOrEmpty(LocalSettings.Instance.HeartRateMonitorName))
                    SelectedHeartRateMonitor = d;
                RaisePropertyChanged(() => HRDevices);
            }
        }

        #endregion
        private void _loadStepSensors()
        {
            // Order of the list: the "none" item, then the saved sensor, then each enumerated
            // mobile sensor not already listed.
            _stepSensors = new ObservableCollection<GenericItem>();
            _stepSensors.Add(new GenericItem
            {
                String1 = TextSource.GetText("EQUIPMENT_NONE"),
                String2 = "",
                Image1 = deviceInformation.ImageRepositoryBasePath + "/Equipments/None.png"
            });
            if (!string.IsNullOrEmpty(LocalSettings.Instance.StepSensorMonitorType) && !string.IsNullOrEmpty(LocalSettings.Instance.StepSensorMonitorName))
            {
                var device = new GenericItem
                {
                    String2 = LocalSettings.Instance.StepSensorMonitorType,
                    String1 = LocalSettings.Instance.StepSensorMonitorName,
                    Image1 = deviceInformation.ImageRepositoryBasePath
                        + "/StepSensors/" + LocalSettings.Instance.StepSensorMonitorType + ".png"
                };
                _stepSensors.Add(device);
                // Selecting the saved sensor here also initializes it through the
                // SelectedStepSensor setter.
                SelectedStepSensor = device;
            }
            foreach (var step in Mvx.IoCProvider.Resolve<IStepSensorEnumerator>().enumerator)
            {
                // Skips a mobile sensor whose name already appears with type MOBILE, such as the
                // saved one.
                if (_stepSensors.Where(a => a.String2 == "MOBILE" && a.String1 == step.DeviceName)
                        .FirstOrDefault() == null)
                {
                    _stepSensors.Add(new GenericItem
                    {
                        String2 = "MOBILE",
                        String1 = step.DeviceName,
                        Image1 = deviceInformation.ImageRepositoryBasePath + "/StepSensors/MOBILE.png"
                    });
                }
            }
            // Once any sensor is listed the "none" item at index 0 is removed; e.g. a saved MOBILE
            // "X" plus an enumerated "X" gives [none, X] and then [X].
            if (StepSensors.Count() > 1)
            {
                StepSensors.RemoveAt(0);
            }
        }
        #endregion
    }
}
