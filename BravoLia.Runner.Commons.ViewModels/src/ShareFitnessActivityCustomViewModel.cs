/*
 * A view model for sharing a fitness activity. Prepare loads the activity by id and its type, and
 * picks the starting custom text. Read-only properties then turn that activity into display
 * strings: type, image paths, equipment, duration, distance and a pace, speed or calorie figure in
 * the user's units. It also tracks which of three options is selected through a string command,
 * and can check for or request storage-write permission. Prepare must run before any property is
 * read, since nearly every getter dereferences the loaded activity.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Commons.Models.Utilities;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using BravoLia.Runner.Commons.Models.Database;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Commons.Models;

// Essential imports
using MvvmCross;
using BravoLia.Runner.Commons.Abstractions;
using Xamarin.Essentials;

namespace BravoLia.Runner.Commons.ViewModels
{
    public class ShareFitnessActivityCustomViewModel : BaseViewModel<ShareFitnessActivityViewModelParameters>
    {
        // Initiate a reference to the platform-dependent abstracted features of the device
        private readonly IDeviceInformation deviceInformation = Mvx.IoCProvider.Resolve<IDeviceInformation>();

        #region Members
        /// <summary>
        /// Both fields are null until Prepare assigns them.
        /// </summary>
        FitnessActivity activity;
        FitnessActivityType fitnessType;
        private readonly IMvxNavigationService _navigationService;
        private string _customText;
        /// <summary>
        /// Starts at 1, so Option1Selected is true before any option command runs.
        /// </summary>
        private int _selectedOption = 1;
        #endregion

        #region Constructors
        public ShareFitnessActivityCustomViewModel(IMvxNavigationService navigationService)
            : base(resourcePath: "FitnessActivity.json")
        {
            _navigationService = navigationService;
        }
        #endregion

        public override void Prepare(ShareFitnessActivityViewModelParameters param)
        {
            activity = DataContext.Instance.GetFitnessActivity(param.ItemId, true);
            // Finds the type whose Id matches the activity's type id; MotionUnit and MotionMeasure
            // branch on its MotionMeasure.
            fitnessType = FitnessActivityType.Types.Where(a => a.Id == activity.FitnessActivityTypeId).FirstOrDefault();
            // Falls back to a localized placeholder when the notes are null, empty or whitespace.
            // It sets the backing field directly, so no change notification is raised.
            _customText = (string.IsNullOrWhiteSpace(activity.Notes)) ? TextSource.GetText("String_YourCustomText") : activity.Notes;
        }

        #region Commands
        /// <summary>
        /// Properties for command binding
        /// </summary>
        public MvxCommand SharingCommand => new MvxCommand(SharingCommandImplementation);
        /// <summary>
        /// The bound parameter arrives as a string and is parsed to the option number.
        /// </summary>
        public MvxCommand<string> SelectOptionCommand => new MvxCommand<string>(SelectOptionCommandImplementation);

        private void SelectOptionCommandImplementation(string selectedOption)
        {
            // int.Parse throws on non-numeric text. A number outside 1 to 3 leaves all three
            // Option flags false; for example, "2" makes only Option2Selected true.
            _selectedOption = int.Parse(selectedOption);
            // All three flags are raised because selecting one option can clear another.
            RaisePropertyChanged(() => Option1Selected);
            RaisePropertyChanged(() => Option2Selected);
            RaisePropertyChanged(() => Option3Selected);
        }

        void SharingCommandImplementation()
        {
        }
        #endregion

        #region Properties

        public string ActivityType => FitnessActivityType.GetTypeById((int)activity.FitnessActivityTypeId).TraslatedName;

        /// <summary>
        /// Builds a path such as base/Activities/5.png from the numeric type id, not from its name.
        /// </summary>
        public string ActivityTypeImage => $"{deviceInformation.ImageRepositoryBasePath}/Activities/{activity.FitnessActivityTypeId}.png";

        public string ActivityTypeOtherName => activity.FitnessActivityTypeOtherName;

        public string Equipment
        {
            get
            {
                // A missing or zero equipment id means no equipment, so an empty string is shown.
                if (!activity.FitnessEquipmentTypeId.HasValue || activity.FitnessEquipmentTypeId.Value == 0) return string.Empty;
                return EquipmentType.GetEquipmentTypeById(activity.FitnessEquipmentTypeId.Value).TraslatedName;
            }
        }

        public string EquipmentImage
        {
            get
            {
                // A null equipment id is looked up as 0, and the file name comes from the type's
                // InternalName.
                return $"{deviceInformation.ImageRepositoryBasePath}/Equipments/{EquipmentType.GetEquipmentTypeById(activity.FitnessEquipmentTypeId ?? 0).InternalName}.png";
            }
        }

        public string Duration
        {
            get
            {
                // For 3725 seconds, Hours is 1, so the short time converter is used. For 1500
                // seconds, the result is "25" plus the short minute suffix, and leftover seconds
                // are dropped.
                TimeSpan dur = new TimeSpan(0, 0, activity.TotalSeconds);
                if (dur.Hours > 0) return Converters.Time_ToString_Short(activity.TotalSeconds);
                else return $"{dur.Minutes}{SharedTextSource.GetText("String_ShortMinute")}";
            }
        }

        public string Distance
        {
            get
            {
                var dist = Converters.Distance_ToUnits((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, activity.TotalDistance);
                // The F1 or F2 choice compares the raw TotalDistance before unit conversion. For
                // example, 12500 gives one decimal, and the unit string is appended.
                return dist.ToString(activity.TotalDistance > 10000 ? "F1" : "F2") + Unit;
            }
        }

        public string Unit => Converters.Unit_ToDistanceString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units);

        public string MotionUnit
        {
            get
            {
                string result = string.Empty;
                // Only these three measures are handled. Any other value yields an empty string,
                // and MOTION_MEASURE_NONE pairs with the calorie figure from MotionMeasure.
                switch (fitnessType.MotionMeasure)
                {
                    case PreferredMotionMeasureType.MOTION_MEASURE_NONE:
                        result = "kcal"; break;
                    case PreferredMotionMeasureType.MOTION_MEASURE_PACE:
                        result = Converters.Unit_ToPaceString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units); break;
                    case PreferredMotionMeasureType.MOTION_MEASURE_SPEED:
                        result = Converters.Unit_ToSpeedString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units); break;
                }
                return result;
            }
        }

        public string MotionMeasure
        {
            get
            {
                string result = string.Empty;
                switch (fitnessType.MotionMeasure)
                {
                    case PreferredMotionMeasureType.MOTION_MEASURE_NONE:
                        result = activity.TotalCalories.ToString(); break;
                    case PreferredMotionMeasureType.MOTION_MEASURE_PACE:
                        // Pace is seconds per unit of TotalDistance, for example 1500 / 5000 =
                        // 0.3. A zero distance gives 0 instead of dividing by zero.
                        double pace = activity.TotalDistance != 0 ? (double)activity.TotalSeconds / activity.TotalDistance : 0;
                        result = Converters.Pace_ToUnits_ToString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, pace) ?? "";
                        break;
                    case PreferredMotionMeasureType.MOTION_MEASURE_SPEED:
                        // Speed is distance per second. It falls back to 0 when no time was
                        // recorded.
                        double speed = activity.TotalSeconds != 0 ? activity.TotalDistance / activity.TotalSeconds : 0;
                        result = Converters.Speed_ToUnits_ToString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, speed) ?? "";
                        break;
                }
                return result;
            }
        }

        public string CustomText
        {
            get { return _customText; }
            set
            {
                // SetProperty raises the change notification only when the new value differs from
                // the stored one.
                SetProperty(ref _customText, value, nameof(CustomText));
            }
        }

        public bool ShareButtonEnabled => true;

        public bool Option1Selected => _selectedOption == 1;

        public bool Option2Selected => _selectedOption == 2;

        public bool Option3Selected => _selectedOption == 3;
        #endregion

        #region Methods

        public async Task<bool> RequestStoragePermission()
        {
            // Permission is requested only when not already granted. The method returns false only
            // if that request is refused.
            if (await Permissions.CheckStatusAsync<Permissions.StorageWrite>() != PermissionStatus.Granted)
            {
                Console.WriteLine("Does not have storage permission granted, requesting.");
                if (await Permissions.RequestAsync<Permissions.StorageWrite>() != PermissionStatus.Granted)
                {
                    Console.WriteLine("Storage permission Denied.");
                    return false;
                }
            }
            return true;
        }
        #endregion
    }
}
