/*
 * Presents the user's fitness activities as a filterable list of display rows and keeps that list
 * in step with the local DataContext and the background sync. A full refresh loads every activity
 * and converts each one to a GenericItem through ActivityToView3. It then builds the type, year
 * and month pick lists from those rows, clears all selections and filters allActivities into the
 * bound Activities collection. Each picker uses a pair of commands: the changed command sets a
 * flag and the clicked command reads it, so a click with no change clears that filter, and the
 * narrower pickers are reset and rebuilt from the filtered rows. Opening a detail stores
 * EditingItem, so the next ViewAppeared reloads only that row. Init must be called before
 * BackgroundSyncManager events reach the progress properties.
 */
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.CloudSync;
using BravoLia.Runner.Commons.Models.Database;
using BravoLia.Runner.Commons.Models.Proxies;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using BravoLia.Commons.Models.Utilities;

namespace BravoLia.Runner.Commons.ViewModels
{
    /// <summary>
    /// Several backing fields (_activities, _years, _months, _activityTypes) are assigned directly
    /// instead of through SetProperty, which is why the Init methods and the refresh raise their
    /// property notifications by hand.
    /// </summary>
    public class MainListViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IDeviceInformation deviceInformation = Mvx.IoCProvider.Resolve<IDeviceInformation>();
        /// <summary>
        /// Set by the matching SelectionChanged command, then read and cleared by the
        /// SelectionClicked command. A false value at click time means the user tapped without
        /// changing the choice, and that is treated as clearing the filter.
        /// </summary>
        bool hasTypesSelectionChanged = false;
        bool hasYearsSelectionChanged = false;
        bool hasMonthsSelectionChanged = false;

        #region Propiedades

        private bool _synchronizingDataBackgroundTask = false;
        /// <summary>
        /// Nullable backing values for the progress bar; the public properties return 0 while these
        /// are null.
        /// </summary>
        private int? _backgroundTaskProgressCurrent = null;
        private int? _backgroundTaskProgressMax = null;

        /// <summary>
        /// Unfiltered rows from the last full load; InitActivityList rebuilds _activities as a
        /// filtered subset of this collection.
        /// </summary>
        private ObservableCollection<GenericItem> allActivities = new ObservableCollection<GenericItem>();
        private ObservableCollection<GenericItem> _activities = new ObservableCollection<GenericItem>();
        private ObservableCollection<GenericItem> _activityTypes;
        private GenericItem _selectedActivityType = null;
        private ObservableCollection<GenericItem> _years;
        private GenericItem _selectedYear = null;
        private ObservableCollection<GenericItem> _months;
        private GenericItem _selectedMonth = null;
        #endregion
        #region Constructor
        public MainListViewModel(IMvxNavigationService navigationService) : base("MainPage.json")
        {
            _navigationService = navigationService;
        }


        /// <summary>
        /// The refresh is async void and is not awaited, so base.ViewAppeared may run before the
        /// refresh has finished.
        /// </summary>
        public override void ViewAppeared()
        {
            RefreshDataCommandImplementation();
            base.ViewAppeared();
        }

        /// <summary>
        /// Each handler is removed before it is added. Removing a handler that is not attached does
        /// nothing, so calling Init again never attaches a handler twice to the shared singleton.
        /// </summary>
        public void Init()
        {
            BackgroundSyncManager.Instance.OnBegin -= BackgroundSyncManager_OnBegin;
            BackgroundSyncManager.Instance.OnBegin += BackgroundSyncManager_OnBegin;

            BackgroundSyncManager.Instance.OnIteration -= BackgroundSyncManager_OnIteration;
            BackgroundSyncManager.Instance.OnIteration += BackgroundSyncManager_OnIteration;

            BackgroundSyncManager.Instance.OnEnd -= BackgroundSyncManager_OnEnd;
            BackgroundSyncManager.Instance.OnEnd += BackgroundSyncManager_OnEnd;
        }

        private void BackgroundSyncManager_OnBegin()
        {
            SynchronizingDataBackgroundTask = true;
        }

        /// <summary>
        /// Clamps the reported values so the progress bar gets a positive maximum and a current
        /// step within 0 to max-1. For example, max 0 with i 5 becomes max 1 and i 0; max 10 with i
        /// 10 or i -1 gives i 9.
        /// </summary>
        private void BackgroundSyncManager_OnIteration(string message, int i, int max)
        {
            if (max <= 0)
                max = 1;

            if (i < 0 || i >= max)
                i = max - 1;

            BackgroundTaskProgressMax = max;
            BackgroundTaskProgressCurrent = i;
        }

        private void BackgroundSyncManager_OnEnd()
        {
            SynchronizingDataBackgroundTask = false;
        }
        #endregion Constructor

        #region Generales

        /// <summary>
        /// Set when navigating to an activity's detail so the next refresh replaces only that row.
        /// AddActivityCommandImplementation clears it, so returning from a new activity triggers a
        /// full reload.
        /// </summary>
        public GenericItem EditingItem { get; set; } = null;

        /// <summary>
        /// Actividades
        /// </summary>
        public ObservableCollection<GenericItem> Activities
        {
            get => _activities;
            set => SetProperty(ref _activities, value);
        }

        /// <summary>
        /// Sincronizar datos
        /// </summary>
        public bool SynchronizingData
        {
            get => _synchronizingData;
            set => SetProperty(ref _synchronizingData, value);
        }

        /// <summary>
        /// Starts true so the list reads as loading until the first full refresh reaches its
        /// finally block; the single-row path of the refresh never changes it.
        /// </summary>
        private bool _synchronizingData = true;

        public bool SynchronizingDataBackgroundTask
        {
            get => _synchronizingDataBackgroundTask;
            set => SetProperty(ref _synchronizingDataBackgroundTask, value);
        }

        /// <summary>
        /// The getter maps an unset value to 0; the setter raises the notification on every
        /// assignment, even when the value is unchanged.
        /// </summary>
        public int BackgroundTaskProgressCurrent
        {
            get => _backgroundTaskProgressCurrent ?? 0;
            set
            {
                _backgroundTaskProgressCurrent = value;
                RaisePropertyChanged(() => BackgroundTaskProgressCurrent);
            }
        }
        public int BackgroundTaskProgressMax
        {
            get => _backgroundTaskProgressMax ?? 0;
            set
            {
                _backgroundTaskProgressMax = value;
                RaisePropertyChanged(() => BackgroundTaskProgressMax);
            }
        }

        /// <summary>
        /// Read live from UserManager on each access; nothing here raises a notification when the
        /// user's status changes.
        /// </summary>
        public bool IsPremium
        {
            get => UserManager.Instance.User.IsPremium;
        }
        #endregion

        #region Tipos de actividades
        public ObservableCollection<GenericItem> ActivityTypes
        {
            get => _activityTypes;
            set => SetProperty(ref _activityTypes, value);
        }

        /// <summary>
        /// The explicit raise after SetProperty makes bindings hear of every assignment, including
        /// re-assigning null when a filter is cleared.
        /// </summary>
        public GenericItem SelectedActivityType
        {
            get => _selectedActivityType;
            set
            {
                SetProperty(ref _selectedActivityType, value);
                RaisePropertyChanged(() => SelectedActivityType);
            }
        }

        #endregion

        #region Years
        public ObservableCollection<GenericItem> Years
        {
            get => _years;
            set => SetProperty(ref _years, value);
        }

        /// <summary>
        /// Also notifies IsSelectedYear, which is derived from this value.
        /// </summary>
        public GenericItem SelectedYear
        {
            get => _selectedYear;
            set
            {
                SetProperty(ref _selectedYear, value);
                RaisePropertyChanged(() => IsSelectedYear);
                RaisePropertyChanged(() => SelectedYear);
            }
        }

        public bool IsSelectedYear
        {
            get => (_years != null) && (SelectedYear != null);
        }
        #endregion

        #region Months
        public ObservableCollection<GenericItem> Months
        {
            get => _months;
            set => SetProperty(ref _months, value);
        }

        public GenericItem SelectedMonth
        {
            get => _selectedMonth;
            set
            {
                SetProperty(ref _selectedMonth, value);
                RaisePropertyChanged(() => SelectedMonth);
            }
        }
        #endregion

        public bool NoActivities
        {
            get
            {
                if (_activities == null)
                    return true;

                return _activities.Count() > 0;
            }
        }

        #region Comandos

        /// <summary>
        /// Each getter builds a new MvxCommand on every access; the commands hold no state, so
        /// flags and selections live on the view model.
        /// </summary>
        public MvxCommand ReloadDataCommand
        {
            get
            {
                return new MvxCommand(ReloadDataCommandImplementation);
            }
        }

        public MvxCommand<GenericItem> DeleteDataCommand
        {
            get
            {
                return new MvxCommand<GenericItem>(DeleteDataCommandImplementation);
            }
        }

        public MvxCommand<GenericItem> GoToDataDetailCommand
        {
            get
            {
                return new MvxCommand<GenericItem>(GoToDataDetailCommandImplementation);
            }
        }

        public MvxCommand AddActivityCommand
        {
            get
            {
                return new MvxCommand(AddActivityCommandImplementation);
            }
        }

        public MvxCommand GoPremiumCommand
        {
            get
            {
                return new MvxCommand(GoPremiumCommandImplementation);
            }
        }

        public MvxCommand TypesSelectionChanged
        {
            get
            {
                return new MvxCommand(TypesSelectionChangedImplementation);
            }
        }

        public MvxCommand YearsSelectionChanged
        {
            get
            {
                return new MvxCommand(YearsSelectionChangedImplementation);
            }
        }

        public MvxCommand MonthsSelectionChanged
        {
            get
            {
                return new MvxCommand(MonthsSelectionChangedImplementation);
            }
        }

        public MvxCommand TypesSelectionClicked
        {
            get
            {
                return new MvxCommand(TypesSelectionClickedImplementation);
            }
        }

        public MvxCommand YearsSelectionClicked
        {
            get
            {
                return new MvxCommand(YearsSelectionClickedImplementation);
            }
        }

        public MvxCommand MonthsSelectionClicked
        {
            get
            {
                return new MvxCommand(MonthsSelectionClickedImplementation);
            }
        }

        private void TypesSelectionChangedImplementation()
        {
            hasTypesSelectionChanged = true;
        }

        private void YearsSelectionChangedImplementation()
        {
            hasYearsSelectionChanged = true;
        }

        private void MonthsSelectionChangedImplementation()
        {
            hasMonthsSelectionChanged = true;
        }

        /// <summary>
        /// Year and month selections are always reset, since they may not exist for the new type.
        /// The list is re-filtered first and the year list is then rebuilt from the filtered
        /// Activities, so the picker offers only years that contain the selected type.
        /// </summary>
        private async void TypesSelectionClickedImplementation()
        {
            if (!hasTypesSelectionChanged)
                SelectedActivityType = null;

            SelectedYear = null;
            SelectedMonth = null;

            await InitActivityList();
            await InitYears(Activities);
            hasTypesSelectionChanged = false;
        }

        /// <summary>
        /// Follows the same pattern one level down: the month selection is reset, the list is
        /// re-filtered by type and year, and the month list is rebuilt from the result. The type
        /// selection is kept.
        /// </summary>
        private async void YearsSelectionClickedImplementation()
        {
            if (!hasYearsSelectionChanged)
                SelectedYear = null;

            SelectedMonth = null;

            await InitActivityList();
            await InitMonths(Activities);
            hasYearsSelectionChanged = false;
        }

        /// <summary>
        /// Only re-filters the list, because no picker depends on the month.
        /// </summary>
        private async void MonthsSelectionClickedImplementation()
        {
            if (!hasMonthsSelectionChanged)
                SelectedMonth = null;

            await InitActivityList();
            hasMonthsSelectionChanged = false;
        }

        private void GoPremiumCommandImplementation()
        {
            _navigationService.Navigate<PremiumViewModel>();
        }


        /// <summary>
        /// Has two paths. With EditingItem set, only that row is reloaded from DataContext and put
        /// back at its old index, leaving the filters and the rest of the list untouched. Otherwise
        /// the whole list is rebuilt. taskdelay postpones the load after the busy flag is raised;
        /// ViewAppeared and the reload command pass none.
        /// </summary>
        private async void RefreshDataCommandImplementation(int taskdelay = 0)
        {
            if (EditingItem != null)
            {

                // The index is read before removal so the rebuilt row lands in the same position.
                var index = Activities.IndexOf(EditingItem);
                Activities.Remove(EditingItem);

                FitnessActivity activity;
                activity = DataContext.Instance.GetFitnessActivity(EditingItem.ItemKey, true);
                Activities.Insert(index, ActivityToView3(activity));

                EditingItem = null;

                return;

            }



            try
            {
                // The visible list is emptied and announced first, so the view shows no stale rows
                // while loading.
                _activities = new ObservableCollection<GenericItem>();
                await RaisePropertyChanged(() => Activities);

                SynchronizingData = true;
                await Task.Delay(taskdelay);

                #region Init

                // Order matters here. InitActivityTypes clears all three selections, so InitYears,
                // InitMonths and InitActivityList then work on the complete set and the list comes
                // back unfiltered.
                await InitActivities();
                await InitActivityTypes(allActivities);
                await InitYears(allActivities);
                await InitMonths(allActivities);
                await InitActivityList();

                // The backing fields were set directly, so every bound property is announced
                // explicitly.
                await RaisePropertyChanged(() => Activities);
                await RaisePropertyChanged(() => ActivityTypes);
                await RaisePropertyChanged(() => Years);
                await RaisePropertyChanged(() => Months);
                await RaisePropertyChanged(() => SelectedActivityType);
                await RaisePropertyChanged(() => SelectedYear);
                await RaisePropertyChanged(() => IsSelectedYear);
                await RaisePropertyChanged(() => SelectedMonth);
                await RaisePropertyChanged(() => NoActivities);

                #endregion Init
            }
            finally
            {
                // Runs even if a load step throws, so the busy flag does not stay set.
                SynchronizingData = false;
            }
        }

        /// <summary>
        /// Shows local data at once, then pushes a sync request and starts BackgroundSyncManager.
        /// ExecuteAsync is not awaited; its progress arrives through the handlers attached in Init.
        /// </summary>
        private void ReloadDataCommandImplementation()
        {
            RefreshDataCommandImplementation();
            BackgroundSyncManager.Instance.Push(new RequestSyncActivity());
            BackgroundSyncManager.Instance.ExecuteAsync();
        }

        /// <summary>
        /// Stores the row before navigating so ViewAppeared on return can update it in place.
        /// </summary>
        private void GoToDataDetailCommandImplementation(GenericItem item)
        {
            EditingItem = item;
            _navigationService.Navigate<FitnessActivityViewModel, Guid>(item.ItemKey);
        }

        private void AddActivityCommandImplementation()
        {
            EditingItem = null;
            _navigationService.Navigate<FitnessActivityEditActivityViewModel, FitnessActivityEditActivityViewModelParameters>(new FitnessActivityEditActivityViewModelParameters() { NewActivity = true });
        }

        #endregion Comandos


        #region Metodos

        /// <summary>
        /// Builds one display row from a stored activity. For distance-based types, String1 is the
        /// distance with its unit and String2 is the type name. For other types, String1 is the
        /// type name and String2 is empty, or the activity's other-name text when the type id is
        /// 30. String3 holds the total time, String4 the start date, and String5 and String6 the
        /// pace or speed value and its unit.
        /// </summary>
        private GenericItem ActivityToView3(FitnessActivity activity)
        {
            GenericItem itemResult = new GenericItem();

            try
            {
                if (activity == null)
                    return itemResult;

                // Only the Hours and Minutes parts are printed, so 3725 seconds (1 h 2 min 5 s)
                // formats as " 1:02", with the hour right-aligned to width 2.
                TimeSpan timeSpanTotalTime = new TimeSpan(0, 0, 0, activity.TotalSeconds);
                string strFitnessActivity = FitnessActivityType.GetTypeById(activity.FitnessActivityTypeId).TraslatedName ?? "" + " - ";
                string strTotalTime;
                strTotalTime = String.Format("{0,2:0}:{1,2:00}", timeSpanTotalTime.Hours, timeSpanTotalTime.Minutes);

                var fitnessActivityType = FitnessActivityType.Types.Where(a => a.Id == activity.FitnessActivityTypeId).FirstOrDefault();
                if (fitnessActivityType.DistanceMeasure)
                {

                    // The distance is converted to the user's unit setting, and the number of
                    // decimals shrinks as it grows. For example, 5.234 prints as 5.23, 42.57 as
                    // 42.6 and 312.4 as 312, each followed by the lower-cased unit label.
                    var _distance = Converters.Distance_ToUnits((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, activity.TotalDistance);
                    if (_distance < 10)
                    {
                        itemResult.String1 = _distance.ToString("F2") + Converters.Unit_ToDistanceString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units).ToLower() ?? "";
                    }
                    else if (_distance < 100)
                    {
                        itemResult.String1 = _distance.ToString("F1") + Converters.Unit_ToDistanceString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units).ToLower() ?? "";
                    }
                    else if (_distance < 999)
                    {
                        itemResult.String1 = _distance.ToString("F0") + Converters.Unit_ToDistanceString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units).ToLower(); ;
                    }
                    else
                    {
                        itemResult.String1 = _distance.ToString("F0") ?? "";
                    }
                    itemResult.String2 = strFitnessActivity;


                }
                else
                {

                    itemResult.String1 = strFitnessActivity;
                    itemResult.String2 = "";
                    if (activity.FitnessActivityTypeId == 30)
                    {
                        itemResult.String2 = activity.FitnessActivityTypeOtherName;
                    }
                }
                itemResult.String3 = strTotalTime;
                itemResult.String4 = activity.StartDate.Date.ToShortDateString();

                switch (fitnessActivityType.MotionMeasure)
                {
                    case PreferredMotionMeasureType.MOTION_MEASURE_NONE:
                        itemResult.String5 = "";
                        itemResult.String6 = "";
                        break;
                    case PreferredMotionMeasureType.MOTION_MEASURE_PACE:
                        // Pace is TotalSeconds divided by TotalDistance, with 0 used when the
                        // distance is 0 so there is no division by zero; the converter formats it
                        // in the user's units.
                        var totalTimePerDistance = activity.TotalDistance != 0 ? (double)activity.TotalSeconds / activity.TotalDistance : 0;
                        var motionPace = Converters.Pace_ToUnits_ToString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, totalTimePerDistance) ?? "";
                        var motionPaceType = Converters.Unit_ToPaceString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units);
                        itemResult.String5 = motionPace;
                        itemResult.String6 = motionPaceType;
                        break;
                    case PreferredMotionMeasureType.MOTION_MEASURE_SPEED:
                        // Speed is TotalDistance per second, with 0 used when no time was
                        // recorded.
                        double totalDistancePerSeconds = activity.TotalSeconds != 0 ? activity.TotalDistance / (double)activity.TotalSeconds : 0.0;
                        var motionSpeed = Converters.Speed_ToUnits_ToString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, totalDistancePerSeconds) ?? "";
                        var motionSpeedType = Converters.Unit_ToSpeedString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units);
                        itemResult.String5 = motionSpeed;
                        itemResult.String6 = motionSpeedType;
                        break;
                    default:
                        break;
                }

                itemResult.ItemKey = activity.LocalId;
                // The icon is an embedded resource whose name ends in the type id.
                itemResult.ImageSourceForms = ImageSource.FromResource($"BravoLia.Runner.Commons.ViewModels.Resources.Image.Activities.{activity.FitnessActivityTypeId}.png");
                // Colours cycle through five choices by type id. For example, id 7 gives 7 % 5 = 2
                // and takes the red colour, while id 10 gives 0 and takes the default green.
                switch (activity.FitnessActivityTypeId % 5)
                {
                    case 1:
                        itemResult.Color1 = Converters.ColorYellowPrinovo;
                        break;
                    case 2:
                        itemResult.Color1 = Converters.ColorRedPrinovo;
                        break;
                    case 3:
                        itemResult.Color1 = Converters.ColorOrangePrinovo;
                        break;
                    case 4:
                        itemResult.Color1 = Converters.ColorGrey;
                        break;
                    default:
                        itemResult.Color1 = Converters.ColorGreenPrinovo;
                        break;
                }


            }
            catch
            {
            }


            // Assigned outside the try, so a row whose formatting failed part way still carries
            // the type id and start time that the filters and pick lists compare on.
            itemResult.Integer1 = activity.FitnessActivityTypeId;
            itemResult.DateTime1 = activity.StartDate.DateTime;

            return itemResult;
        }

        /// <summary>
        /// Event-handler form of delete; the sender is cast to GenericItem, which throws
        /// InvalidCastException for any other sender type.
        /// </summary>
        private void DeleteItem_Action(object me, EventArgs e)
        {
            GenericItem item = (GenericItem)me;
            DeleteDataCommandImplementation(item);
        }

        /// <summary>
        /// Replaces allActivities with a new collection holding one converted row per stored
        /// activity. The zero delay completes immediately and only gives the method an await.
        /// </summary>
        private async Task InitActivities()
        {
            var results = DataContext.Instance.GetAllFitnessActivities(int.MaxValue);

            allActivities = new ObservableCollection<GenericItem>();
            foreach (var activity in results)
            {
                allActivities.Add(ActivityToView3(activity));
            }

            await Task.Delay(0);
        }

        /// <summary>
        /// Builds one picker entry per type id found in the input, as judged by
        /// GenericItemCompareOnInteger1. Each entry carries the type's icon, its translated name
        /// and its id in Integer1, which InitActivityList compares against.
        /// </summary>
        private async Task InitActivityTypes(ObservableCollection<GenericItem> activities_input)
        {
            _activityTypes = new ObservableCollection<GenericItem>();

            var types = activities_input.Distinct(new GenericItemCompareOnInteger1());

            foreach (var type in types)
            {
                _activityTypes.Add(new GenericItem { ImageSourceForms = ImageSource.FromResource($"BravoLia.Runner.Commons.ViewModels.Resources.Image.Activities.{type.Integer1}.png"), String1 = FitnessActivityType.GetTypeById(type.Integer1).TraslatedName, Integer1 = type.Integer1 });
            }

            SelectedActivityType = null;
            SelectedYear = null;
            SelectedMonth = null;
            await Task.Delay(0);
        }

        /// <summary>
        /// Receives allActivities on a full refresh but the filtered Activities after a type click,
        /// so the year choices narrow to the selected type.
        /// </summary>
        private async Task InitYears(ObservableCollection<GenericItem> activities_input)
        {
            _years = new ObservableCollection<GenericItem>();

            var years = activities_input.Distinct(new GenericItemCompareDateTime1Year());

            foreach (var year in years)
            {
                _years.Add(new GenericItem { String1 = year.DateTime1.Year.ToString(), Integer1 = year.DateTime1.Year });
            }

            await RaisePropertyChanged(() => Years);
        }

        private async Task InitMonths(ObservableCollection<GenericItem> activities_input)
        {
            _months = new ObservableCollection<GenericItem>();

            var months = activities_input.Distinct(new GenericItemCompareDateTime1Month());

            foreach (var month in months)
            {
                // Year 2000 and day 1 only form a valid date to format. "MMM" yields the current
                // culture's abbreviated month name, so month 3 gives "Mar" in English.
                _months.Add(new GenericItem { String1 = new DateTime(2000, month.DateTime1.Month, 1).ToString("MMM"), Integer1 = month.DateTime1.Month });
            }

            await RaisePropertyChanged(() => Months);
            // The earlier month choice is dropped because it may not be in the new list.
            SelectedMonth = null;

            await Task.Delay(0);
        }

        /// <summary>
        /// Applies each non-null selection as an AND filter over allActivities; a null selection
        /// leaves that dimension open. For example, with only a type selected, rows of that type
        /// from every year and month are kept. The lambdas read the selections when the foreach
        /// below enumerates them.
        /// </summary>
        private async Task InitActivityList()
        {
            var query = allActivities.AsEnumerable();

            if (SelectedActivityType != null)
            {
                query = query.Where(a => a.Integer1 == SelectedActivityType.Integer1);
            }

            if (SelectedYear != null)
            {
                query = query.Where(a => a.DateTime1.Year == SelectedYear.Integer1);
            }

            if (SelectedMonth != null)
            {
                query = query.Where(a => a.DateTime1.Month == SelectedMonth.Integer1);
            }

            // A fresh collection replaces the old one instead of being edited in place, so the
            // view rebinds through the notification below.
            _activities = new ObservableCollection<GenericItem>();
            foreach (var enumitem in query)
                _activities.Add(enumitem);

            await RaisePropertyChanged(() => Activities);
        }

        /// <summary>
        /// Asks for confirmation before deleting. On OK, the stored activity is marked deleted, a
        /// sync request is pushed without calling ExecuteAsync, and the row is dropped locally. On
        /// Cancel, Activities is re-announced so the view redraws the row.
        /// </summary>
        private async void DeleteDataCommandImplementation(GenericItem item)
        {
            // Removing the item and re-inserting it at its own index leaves the contents unchanged
            // but raises collection-change events for that row before the dialog appears.
            var index = Activities.IndexOf(item);
            Activities.Remove(item);
            Activities.Insert(index, item);
            bool delete = await Mvx.IoCProvider.Resolve<IUserInteraction>().ConfirmAsync(TextSource.GetText("String_ConfirmDelete"), TextSource.GetText("String_Delete"), "OK", "Cancel");
            if (delete == true)
            {
                var activity = DataContext.Instance.GetFitnessActivity(item.ItemKey, false);

                DataContext.Instance.MarkAsDeleted(activity, true);

                BackgroundSyncManager.Instance.Push(new RequestSyncActivity());

                // The row leaves both the visible list and allActivities, so later filtering does
                // not bring it back.
                allActivities.Remove(allActivities.FirstOrDefault(a => a.ItemKey == item.ItemKey));
                Activities.Remove(item);
            }
            else
            {
                await RaisePropertyChanged(() => Activities);
            }
            // Raised on both outcomes, because the row count may have changed.
            await RaisePropertyChanged(() => NoActivities);
        }
        #endregion
    }
}
