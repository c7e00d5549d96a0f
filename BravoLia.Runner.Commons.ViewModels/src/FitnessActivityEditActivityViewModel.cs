/*
 * Backs the screen for creating or editing one fitness activity. Prepare must run first. It fills
 * the activity-type and equipment dropdown lists, then either builds a new FitnessActivity stamped
 * with the current time or loads an existing one with all its details through DataContext. The
 * bound properties read and write that single activity object directly, converting units, times
 * and signs on the way. Save creates or updates the record, and delete marks an existing one as
 * deleted; both then queue a sync request on BackgroundSyncManager and close the screen, while
 * undo closes without writing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using MvvmCross;
using MvvmCross.Navigation;
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.Utilities;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.CloudSync;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.Models.Database;
using MvvmCross.ViewModels;
using MvvmCross.Commands;
using BravoLia.Runner.Commons.Models;

namespace BravoLia.Runner.Commons.ViewModels
{
    public class FitnessActivityEditActivityViewModel : BaseViewModel<FitnessActivityEditActivityViewModelParameters>
    {
        private readonly IMvxNavigationService _navigationService;

        /// <summary>
        /// Used only to build the image paths of the dropdown items in Prepare.
        /// </summary>
        private IDeviceInformation deviceInformation = Mvx.IoCProvider.Resolve<IDeviceInformation>();

        // Dropdown data
        private List<GenericItem> _activityTypes = new List<GenericItem>();
        private List<GenericItem> _equipments = new List<GenericItem>();

        public FitnessActivity activity;
        /// <summary>
        /// Stays true unless Prepare loads an existing activity. Save, delete and several getters
        /// branch on it.
        /// </summary>
        public bool IsNewActivity = true;

        /// <summary>
        /// Caches the time-of-day shown by the time picker; null until StartTime is first read or
        /// set.
        /// </summary>
        private TimeSpan? _startTime = null;

        public FitnessActivityEditActivityViewModel(IMvxNavigationService navigationService)
            : base("FitnessActivity.json")
        {
            _navigationService = navigationService;

            // Makes MvvmCross send property-change notifications on the UI thread, so setters and
            // callbacks may raise them from any thread.
            ShouldAlwaysRaiseInpcOnUserInterfaceThread(true);
        }

        public override void Prepare(FitnessActivityEditActivityViewModelParameters parameter)
        {
            // Load activity types
            foreach (var et in FitnessActivityType.Types)
            {
                // ShortInt1 is the id written into the activity on selection, and String2 is the
                // internal name used to find the selected item and remembered in LocalSettings.
                // Activity images are named by id.
                _activityTypes.Add(new GenericItem
                {
                    ShortInt1 = et.Id,
                    String1 = et.TraslatedName,
                    String2 = et.InternalName,
                    Image1 = string.Format("{0}/Activities/{1}.png", deviceInformation.ImageRepositoryBasePath, et.Id),
                    ObjectModel = et
                });
            }

            // Load equipments
            foreach (var eq in EquipmentType.Equipments)
            {
                // Unlike activity types, equipment images are named by internal name rather than
                // id.
                _equipments.Add(new GenericItem
                {
                    ShortInt1 = eq.Id,
                    String1 = eq.TraslatedName,
                    String2 = eq.InternalName,
                    Image1 = deviceInformation.ImageRepositoryBasePath + "/Equipments/" + eq.InternalName + ".png",
                    ObjectModel = eq
                });
            }

            // Load activity or new activity
            if (parameter.NewActivity)
            {
                // New Activity
                activity = new FitnessActivity();
                // One DateTime.Now value is assigned to all three stamps, so they are identical.
                activity.StartDate = activity.CreatedDateTime = activity.LastModifiedDateTime = DateTime.Now;
            }
            else
            {
                // Edit Activity
                activity = DataContext.Instance.GetFitnessActivity(parameter.ItemId, allDetails: true);
                IsNewActivity = false;
            }
        }

        public override void Start()
        {
            base.Start();
        }

        #region Commands

        public MvxCommand SaveActivityCommand
        {
            // Each read builds a new command instance around the same handler.
            get { return new MvxCommand(SaveActivityCommandImplementation); }
        }

        public MvxCommand UndoDataCommand
        {
            get { return new MvxCommand(UndoDataCommandImplementation); }
        }

        public MvxCommand DeleteActivityCommand
        {
            get { return new MvxCommand(DeleteActivityCommandImplementation); }
        }

        private void UndoDataCommandImplementation()
        {
            // Dont save
            _navigationService.Close(this);
        }

        private void SaveActivityCommandImplementation()
        {
            // A new activity has never been stored, so it must be created; a loaded one is updated
            // in place.
            if (IsNewActivity)
            {
                // New Activity save into database
                DataContext.Instance.CreateFitnessActivity(activity);
            }
            else
            {
                // Edit activity save into database
                DataContext.Instance.UpdateFitnessActivity(activity);
            }

            // Request Activity Sync
            BackgroundSyncManager.Instance.Push(new RequestSyncActivity());
            // ExecuteAsync is not awaited, so the screen closes without waiting for the sync to
            // finish.
            BackgroundSyncManager.Instance.ExecuteAsync();

            // Back to activities screen
            _navigationService.Close(this);
        }

        private async void DeleteActivityCommandImplementation()
        {
            var uiInteraction = Mvx.IoCProvider.Resolve<IUserInteraction>();

            // If the user cancels, nothing is deleted and the screen stays open.
            if (await uiInteraction.ConfirmAsync(TextSource.GetText("String_ConfirmDelete"), "Prinovo Runner", "OK", "Cancel"))
            {
                // Actions to do
                if (!IsNewActivity)
                {
                    // Only a stored activity needs marking as deleted; for a new one, confirming
                    // simply closes the screen.
                    DataContext.Instance.MarkAsDeleted(activity, true);

                    // Request Activity Sync
                    BackgroundSyncManager.Instance.Push(new RequestSyncActivity());
                    BackgroundSyncManager.Instance.ExecuteAsync();
                }

                // Back to activities screen
                await _navigationService.Close(this);
            }
        }

        #endregion

        #region Properties

        public List<GenericItem> ActivityTypes => _activityTypes;

        public GenericItem SelectedActivityType
        {
            get
            {
                // A new activity preselects the type last chosen, as kept in LocalSettings, and
                // the getter writes that type's id into the activity. Saving without touching the
                // dropdown therefore still stores the remembered type. An existing activity uses
                // its own stored id.
                FitnessActivityType selectedType = IsNewActivity ? FitnessActivityType.GetTypeByInternalName(LocalSettings.Instance.NewActivity_Type) : FitnessActivityType.GetTypeById(activity.FitnessActivityTypeId);
                
                if (IsNewActivity) activity.FitnessActivityTypeId = selectedType.Id;

                // Matching is by internal name; if no item matches, the binding gets null.
                return _activityTypes.Where(a => a.String2 == selectedType.InternalName).FirstOrDefault();
            }
            set
            {
                activity.FitnessActivityTypeId = value.ShortInt1;
                // The other-name field depends on the type id, so its visibility is re-announced
                // after every pick.
                RaisePropertyChanged(() => ActivityTypeOtherNameIsVisible);
                // The choice is remembered for the next new activity, even when editing an
                // existing one.
                LocalSettings.Instance.NewActivity_Type = value.String2;
            }
        }

        public string ActivityTypeOtherName
        {
            // A new activity always starts with an empty other-name, whatever the model holds.
            get { return IsNewActivity ? string.Empty : activity.FitnessActivityTypeOtherName; }
            set { activity.FitnessActivityTypeOtherName = value; }
        }

        public bool ActivityTypeOtherNameIsVisible => activity.FitnessActivityTypeId == 30;

        public List<GenericItem> Equipments => _equipments;

        public GenericItem SelectedEquipment
        {
            get
            {
                // An existing activity with no equipment id is looked up as id 0.
                EquipmentType eq = IsNewActivity ? EquipmentType.GetEquipmentTypeByInternalName(LocalSettings.Instance.NewActivity_Equipment) : EquipmentType.GetEquipmentTypeById((activity.FitnessEquipmentTypeId ?? 0));
                return _equipments.Where(a => a.String2 == eq.InternalName).FirstOrDefault();
            }
            set
            {
                activity.FitnessEquipmentTypeId = value.ShortInt1;
                LocalSettings.Instance.NewActivity_Equipment = value.String2;
            }
        }

        public DateTimeOffset StartDate
        {
            // A new activity whose start is still DateTimeOffset.MinValue shows the current time
            // instead.
            get => IsNewActivity && activity.StartDate == DateTimeOffset.MinValue ? DateTime.Now : activity.StartDate;
            set
            {
                activity.StartDate = value;
                RaisePropertyChanged(() => StartDate);
            }
        }

        public TimeSpan StartTime
        {
            get
            {
                // Once cached, the picker value is returned unchanged, even if StartDate changes
                // later.
                if (_startTime != null) return _startTime.Value;

                var dt = DateTime.Now;
                // A new activity starts at the current clock time; an existing one starts at the
                // time-of-day of its stored start.
                _startTime = IsNewActivity ? new TimeSpan(dt.Hour, dt.Minute, dt.Second) : new TimeSpan(StartDate.Hour, StartDate.Minute, StartDate.Second);
                return _startTime.Value;
            }
            set
            {
                _startTime = value;

                // The date comes from StartDate and the time from the picker, with the local UTC
                // offset for that date and time. For example, a date of 5 March and a time of
                // 07:30:00 give 5 March 07:30:00 local time.
                var localStart = new DateTime(StartDate.Year, StartDate.Month, StartDate.Day, value.Hours, value.Minutes, value.Seconds);
                activity.StartDate = new DateTimeOffset(localStart, TimeZoneInfo.Local.GetUtcOffset(localStart));

                RaisePropertyChanged(() => StartTime);
            }
        }

        public TimeSpan Duration
        {
            // The model stores whole seconds.
            get => new TimeSpan(0, 0, activity.TotalSeconds);
            // Fractions are truncated, e.g. 1:02:03.7 becomes 3723 seconds.
            set => activity.TotalSeconds = (int)value.TotalSeconds;
        }

        public double DurationTotalSeconds
        {
            get => Duration.TotalSeconds;
            // Lets a control that works in plain seconds share Duration's storage; 90.5 is stored
            // as 90.
            set => Duration = TimeSpan.FromSeconds(value);
        }

        public string Distance
        {
            // Shown in the user's distance units with three decimals.
            get => Converters.Distance_ToUnits((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, activity.TotalDistance).ToString("F3");
            set // km
            {
                // The text is in the user's units. A comma is turned into a dot before parsing, so
                // "5,2" and "5.2" both read as 5.2, then converted back to stored units and made
                // non-negative.
                try
                {
                    var espCulture = new System.Globalization.CultureInfo("en-us");
                    UnitType.UnitsTypeEnum units = (UnitType.UnitsTypeEnum)UserManager.Instance.User.Units;
                    double totalDistance = Math.Abs(Converters.Distance_FromUnits(units, double.Parse(value.Replace(",", "."), espCulture)));

                    activity.TotalDistance = totalDistance;
                }

                catch
                {
                    // Any failure, including unparsable or null text, leaves a distance of zero
                    // rather than the previous value.
                    activity.TotalDistance = 0;
                }
            }
        }

        public int TotalCalories
        {
            get => activity.TotalCalories;
            // A negative entry is stored as positive, e.g. -450 becomes 450.
            set => activity.TotalCalories = Math.Abs(value);
        }

        public int AverageHeartRate
        {
            // A missing heart rate is shown as 0; a negative entry is stored as positive.
            get => activity.AverageHeartRate ?? 0;
            set => activity.AverageHeartRate = Math.Abs(value);
        }

        public string Notes
        {
            get => activity.Notes;
            set => activity.Notes = value;
        }

        public string Unit => Converters.Unit_ToDistanceString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units);

        /// <summary>
        /// True when the activity has no GPS points.
        /// </summary>
        public bool NotGPSActivity => activity.TotalFitnessActivityPoints == 0;

        /// <summary>
        /// True when the activity has no heart-rate points.
        /// </summary>
        public bool NotHeartRecActivity => activity.TotalHeartActivityPoints == 0;

        /// <summary>
        /// Builds a label in the form "localized label (unit)".
        /// </summary>
        public string DurationText => TextSource.GetText("Button_Duration") + " (" + SharedTextSource.GetText("String_hhmmss") + ")";

        public string DistanceText => TextSource.GetText("String_Distance") + " (" + Unit + ")";

        public string AvgHeartRateText => TextSource.GetText("Button_AvgHeartRate") + " (" + SharedTextSource.GetText("String_bpm") + ")";

        #endregion
    }
}
