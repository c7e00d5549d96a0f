/*
 * Backs the audio-cue settings screen. The constructor builds two fixed pick lists wrapped in
 * GenericItem: speech languages from AudioCuesList, and cue frequencies from
 * AudioCueFrequencyTypeList for the user's distance unit. The remaining properties read and write
 * the current user's Settings directly and raise their own change notification; nothing is saved
 * to storage here. Selected items are not kept in fields: each getter looks up the list item
 * matching the stored values. The encouragement, cadence, steps, heart-rate-zone and heart-rate
 * cues store false for non-premium users.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Commons.Models.TypeLists;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;


namespace BravoLia.Runner.Commons.ViewModels.Settings
{
    public class AudioSettingsViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// Each item holds the display name in String1 and the name that SelectedLanguage stores in
        /// String2.
        /// </summary>
        private List<GenericItem> _audioCueLanguages = new List<GenericItem>();
        /// <summary>
        /// Each item holds the frequency's display value in Double1 and its type as an int in
        /// Integer1, the pair SelectedAudioCueSpeakInterval matches against.
        /// </summary>
        private List<GenericItem> _audioCueFrequencies = new List<GenericItem>();
        private IDeviceInformation deviceInformation = Mvx.IoCProvider.Resolve<IDeviceInformation>();

        public AudioSettingsViewModel(IMvxNavigationService navigationService) : base("Settings.json")
        {
            _navigationService = navigationService;
            foreach (var lang in new AudioCuesList())
            {
                _audioCueLanguages.Add(new GenericItem()
                {
                    String1 = lang.DisplayName,
                    String2 = lang.Name,
                    Image1 = deviceInformation.ImageRepositoryBasePath + "/Settings/audiocue_language.png"
                });
            }

            // Takes the distance text of the unit type whose id matches the user's Units and
            // passes it to the frequency list.
            var units = UnitTypesList.Instance.Where(a => a.id == UserManager.Instance.User.Units)
                            .FirstOrDefault().DistanceUnitText;
            foreach (var type in new AudioCueFrequencyTypeList(units))
            {
                _audioCueFrequencies.Add(new GenericItem()
                {
                    String1 = type.Description,
                    Double1 = type.DisplayValue,
                    Integer1 = (int)type.Type,
                    Image1 = deviceInformation.ImageRepositoryBasePath
                             + "/Settings/" + (type.Type == AudioCueFrequencyType.AudioCueType.DISTANCE ? "audiocue_distance.png" : "audiocue_time.png"),
                });
            }
        }

        public bool UserSettingsAudioCue
        {
            get => UserManager.Instance.User.Settings.Audio_Cue;
            set
            {
                // Only the in-memory user settings change; storing them to disk is left to other
                // code.
                UserManager.Instance.User.Settings.Audio_Cue = value;
                RaisePropertyChanged(() => UserSettingsAudioCue);
            }
        }
        public List<GenericItem> AudioCueLanguages => _audioCueLanguages;

        public GenericItem SelectedLanguage
        {
            // Returns the language whose Name equals the stored SelectedSpeechLanguage, or null if
            // none matches.
            get => AudioCueLanguages.Where(p => p.String2 == UserManager.Instance.User.Settings.SelectedSpeechLanguage)
            .FirstOrDefault();
            set
            {
                // Only the name in String2 is stored; the getter finds the item again from it.
                UserManager.Instance.User.Settings.SelectedSpeechLanguage = value.String2;
                RaisePropertyChanged(() => SelectedLanguage);
            }
        }

        public List<GenericItem> AudioCueSpeakIntervals => _audioCueFrequencies;

        public GenericItem SelectedAudioCueSpeakInterval
        {
            // Matches both display value and type id, so a distance entry and a time entry with
            // the same display value stay distinct; Double1 is compared with exact equality.
            get => AudioCueSpeakIntervals.Where(p =>
                    p.Double1 == UserManager.Instance.User.Settings.Audio_Cue_SelectedFrequencyDisplayValue
                    && p.Integer1 == UserManager.Instance.User.Settings.Audio_Cue_SelectedFrequencyTypeId)
                .FirstOrDefault();
            set
            {
                // Stores the item's value and type id; the setter does not check that they came
                // from this list.
                UserManager.Instance.User.Settings.Audio_Cue_SelectedFrequencyDisplayValue = value.Double1;
                UserManager.Instance.User.Settings.Audio_Cue_SelectedFrequencyTypeId = value.Integer1;
                RaisePropertyChanged(() => SelectedAudioCueSpeakInterval);
            }
        }

        public bool UserSettingsAudioCueTime
        {
            get => UserManager.Instance.User.Settings.Audio_Cue_Time;
            set
            {
                UserManager.Instance.User.Settings.Audio_Cue_Time = value;
                RaisePropertyChanged(() => UserSettingsAudioCueTime);
            }
        }

        public bool UserSettingsAudioCueDistance
        {
            get => UserManager.Instance.User.Settings.Audio_Cue_Distance;
            set
            {
                UserManager.Instance.User.Settings.Audio_Cue_Distance = value;
                RaisePropertyChanged(() => UserSettingsAudioCueDistance);
            }
        }
        // Encouragement sounds available only on premium users.
        public bool UserSettingsAudioCueEncuragements
        {
            get => UserManager.Instance.User.Settings.LiveActivityAudioMessages;
            set
            {
                // A non-premium user's value is stored as false, and the notification still fires
                // so a switch the view turned on is set back off.
                if (IsPremium) UserManager.Instance.User.Settings.LiveActivityAudioMessages = value;
                else UserManager.Instance.User.Settings.LiveActivityAudioMessages = false;
                RaisePropertyChanged(() => UserSettingsAudioCueEncuragements);
            }
        }

        public bool UserSettingsAudioCueAvgSpeed
        {
            get => UserManager.Instance.User.Settings.Audio_Cue_AvgSpeed;
            set
            {
                UserManager.Instance.User.Settings.Audio_Cue_AvgSpeed = value;
                RaisePropertyChanged(() => UserSettingsAudioCueAvgSpeed);
            }
        }

        public bool UserSettingsAudioCueSpeed
        {
            get => UserManager.Instance.User.Settings.Audio_Cue_Speed;
            set
            {
                UserManager.Instance.User.Settings.Audio_Cue_Speed = value;
                RaisePropertyChanged(() => UserSettingsAudioCueSpeed);
            }
        }

        public bool UserSettingsAudioCueAvgPace
        {
            get => UserManager.Instance.User.Settings.Audio_Cue_AvgPace;
            set
            {
                UserManager.Instance.User.Settings.Audio_Cue_AvgPace = value;
                RaisePropertyChanged(() => UserSettingsAudioCueAvgPace);
            }
        }

        public bool UserSettingsAudioCuePace
        {
            get => UserManager.Instance.User.Settings.Audio_Cue_Pace;
            set
            {
                UserManager.Instance.User.Settings.Audio_Cue_Pace = value;
                RaisePropertyChanged(() => UserSettingsAudioCuePace);
            }
        }

        // The following four settings are only available on premium.
        public bool UserSettingsAudioCueCadence
        {
            get => UserManager.Instance.User.Settings.Audio_Cue_Cadence;
            set
            {
                // Same premium rule as the encouragement setting: without premium false is stored
                // and the notification sent.
                if (IsPremium) UserManager.Instance.User.Settings.Audio_Cue_Cadence = value;
                else UserManager.Instance.User.Settings.Audio_Cue_Cadence = false;
                RaisePropertyChanged(() => UserSettingsAudioCueCadence);
            }
        }

        public bool UserSettingsAudioCueSteps
        {
            get => UserManager.Instance.User.Settings.Audio_Cue_Steps;
            set
            {
                // Without premium false is stored whatever value is passed.
                if (IsPremium) UserManager.Instance.User.Settings.Audio_Cue_Steps = value;
                else UserManager.Instance.User.Settings.Audio_Cue_Steps = false;
                RaisePropertyChanged(() => UserSettingsAudioCueSteps);
            }
        }

        public bool UserSettingsAudioCueHeartRateZones
        {
            get => UserManager.Instance.User.Settings.Audio_Cue_HeartRate_Zone;
            set
            {
                // Without premium false is stored whatever value is passed.
                if (IsPremium) UserManager.Instance.User.Settings.Audio_Cue_HeartRate_Zone = value;
                else UserManager.Instance.User.Settings.Audio_Cue_HeartRate_Zone = false;
                RaisePropertyChanged(() => UserSettingsAudioCueHeartRateZones);
            }
        }

        public bool UserSettingsAudioCueHeartRate
        {
            get => UserManager.Instance.User.Settings.Audio_Cue_HeartRate;
            set
            {
                // Without premium false is stored whatever value is passed.
                if (IsPremium) UserManager.Instance.User.Settings.Audio_Cue_HeartRate = value;
                else UserManager.Instance.User.Settings.Audio_Cue_HeartRate = false;
                RaisePropertyChanged(() => UserSettingsAudioCueHeartRate);
            }
        }

        public bool UserSettingsAudioCueAltitude
        {
            get => UserManager.Instance.User.Settings.Audio_Cue_Altitude;
            set
            {
                UserManager.Instance.User.Settings.Audio_Cue_Altitude = value;
                RaisePropertyChanged(() => UserSettingsAudioCueAltitude);
            }
        }

        public bool UserSettingsAudioCueClimb
        {
            get => UserManager.Instance.User.Settings.Audio_Cue_TotalClimb;
            set
            {
                UserManager.Instance.User.Settings.Audio_Cue_TotalClimb = value;
                RaisePropertyChanged(() => UserSettingsAudioCueClimb);
            }
        }
        /// <summary>
        /// Read from the current user on every access and checked only when a gated setting is
        /// written, so values stored earlier keep their state.
        /// </summary>
        public bool IsPremium => UserManager.Instance.User.IsPremium;
        /// <summary>
        /// Each read builds a new command that navigates to PremiumViewModel.
        /// </summary>
        public MvxCommand GoToPremiumPageCommand => new MvxCommand(GoToPremiumPageCommandImplementation);
        private void GoToPremiumPageCommandImplementation()
        {
            _navigationService.Navigate<PremiumViewModel>();
        }
    }
}
