/*
 * Holds the app's per-device preferences as one shared object that is read from and written to
 * local storage under a single key. The first read of Instance loads the stored object or falls
 * back to a fresh default, and later reads return the same cached object. Changes made through
 * Instance stay in memory until SaveLocalSettingsToLocalStorage writes the cached object out.
 * Assigning Instance replaces the cached object and saves it at once.
 */
using System;
using BravoLia.Runner.Commons.Models.Proxies;
namespace BravoLia.Runner.Commons.Models
{
    public class LocalSettings
    {
        /// <summary>
        /// Storage key for both load and save; changing it makes previously stored settings
        /// unreachable, so the getter would fall back to defaults.
        /// </summary>
        const string SETTINGS_PRINOVO_LOCALSETTINGS = "localsettings";

        public const string DEVICETYPE_MOBILE = "MOBILE";
        public const string DEVICETYPE_BLE = "BLE";

        private static LocalSettings _localSettings;

        // Get default instance for application

        public static LocalSettings Instance
        {
            get
            {
                // Loading happens only while the cache is empty. A load that yields null, for
                // example when nothing was stored yet, leaves it empty, and the next check builds
                // defaults, so the getter never returns null.
                if (_localSettings == null)
                    _localSettings = PortableStorage<LocalSettings>.LoadObject(SETTINGS_PRINOVO_LOCALSETTINGS);
                if (_localSettings == null)
                    _localSettings = new LocalSettings();
                return _localSettings;
            }
            set
            {
                // The new object becomes the cached one before saving, because the save writes
                // whatever the cache holds.
                _localSettings = value;

                SaveLocalSettingsToLocalStorage();
            }
        }

        public static void SaveLocalSettingsToLocalStorage()
        {
            PortableStorage<LocalSettings>.SaveObject(SETTINGS_PRINOVO_LOCALSETTINGS, _localSettings);
        }

        /// <summary>
        /// Protected, so outside code gets an object through Instance. An object created by the
        /// getter's fallback starts with outdoor activities selected and every other property at
        /// its type default.
        /// </summary>
        protected LocalSettings()
        {
            NewActivity_IsOutdoor = true;
        }

        #region PRINOVO CLOUD
        public bool PrinovoCloud_ResyncRunKeeper { get; set; }
        public DateTime PrinovoCloudLastUpdateDate { get; set; }
        #endregion

        #region FeedToback
        public string FeedbackPopup_LastVersionExecuted { get; set; }
        public DateTime FeedbackPopup_LastPromptedDate { get; set; }
        #endregion

        #region APP
        public bool RunUnderLockScreen { get; set; }
        public bool UseGps { get; set; }
        public int AppTheme { get; set; }
        public bool PreventLockScreen { get; set; }
        #endregion

        #region New Activity - Equipment
        public string NewActivity_Type { get; set; }
        public string NewActivity_Other { get; set; }
        public string NewActivity_Equipment { get; set; }
        #endregion

        #region New Activity - Workout Type
        public int NewActivity_WorkoutType { get; set; }
        public int NewActivity_SelectedIntervalTraining { get; set; }
        public int NewActivity_SelectedPlan { get; set; }
        public bool NewActivity_IsOutdoor { get; set; }
        public double NewActivity_TargetDistance_InUnits { get; set; }
        public double NewActivity_TargetTime { get; set; }
        public double NewActivity_TargetCalories { get; set; }
        public double NewActivity_TargetPace_InUnits { get; set; }
        public double NewActivity_TargetSpeed_InUnits { get; set; }
        #endregion

        #region Training Settings
        public int MusicPlayerSelected { get; set; }
        public bool HeartRateMonitor { get; set; }
        public string HeartRateMonitorType { get; set; }
        public string HeartRateMonitorName { get; set; }
        public bool StepSensorMonitor { get; set; }
        public string StepSensorMonitorName { get; set; }
        public string StepSensorMonitorType { get; set; }
        public bool LiveTile { get; set; }
        public bool DebugMode { get; set; }
        public int Running_ShowPanel { get; set; }
        public bool Running_ShowPace { get; set; }
        public bool TakeMeHome { get; set; }
        public string OnboardingShown { get; set; }
        public bool BlackFridayShown { get; set; }
        public bool IsSouthernHemisphere { get; set; }
        #endregion
    }
}
