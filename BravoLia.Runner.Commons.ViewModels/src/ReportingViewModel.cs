/*
 * Builds the totals and chart series for a reporting screen from every stored fitness activity,
 * narrowed by optional filters for activity type, year, season and month. The filters form a
 * chain: a click on one level clears the levels below it, rebuilds the filtered query, refills the
 * option lists that depend on it, rebuilds the grouping segments and then recomputes all figures.
 * Charts put activities into year, month, week or day buckets chosen by the active segment, and
 * gaps between buckets are filled with zero entries so each axis has no holes. The selection
 * properties, the stored filtered query and the segment list are shared by these steps, so the
 * Init methods must run in the order the handlers use.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Xamarin.Forms;

using BravoLia.Commons.Models;
using BravoLia.Runner.Commons.Models.Proxies;
using FluentDateTime;
using BravoLia.Runner.Commons.Models;
using MvvmCross.Navigation;
using MvvmCross.Commands;
using Humanizer;
using BravoLia.Commons.Models.Utilities;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Runner.Commons.Models.Database;
using Syncfusion.XForms.Buttons;
using Trace = System.Diagnostics.Trace;

namespace BravoLia.Runner.Commons.ViewModels
{
    #region Classes

    /// <summary>
    /// Totals are exposed as preformatted strings with plain setters, so PopulateUI raises their
    /// change notifications itself after each recomputation.
    /// </summary>
    public class ReportingViewModel : BaseViewModel
    {
        #region Variables, enums and constants

        /// <summary>
        /// Values index into dayPart, so the comma-separated label text must list its four names in
        /// this enum's order: morning, afternoon, evening, night.
        /// </summary>
        private enum DayPart
        {
            Morning,
            Afternoon,
            Evening,
            Night
        };

        /// <summary>
        /// These ids are stored as the BindingContext of the segment items and switched on by the
        /// date helpers; only their distinctness matters there, except GROUPBY_MONTH, which also
        /// serves as day 31 for the December end date in populateObservableCollectionDateTime.
        /// </summary>
        private const int GROUPBY_YEAR = 365;

        private const int GROUPBY_MONTH = 31;

        private const int GROUPBY_WEEK = 7;

        private const int GROUPBY_DAY = 1;

        /// <summary>
        /// Time-of-day labels, filled in the constructor from the text resource or from a four-name
        /// fallback.
        /// </summary>
        private string[] dayPart;

        /// <summary>
        /// Deferred query over allActivities built by InitFilteredActivityList; it is null until
        /// that method first runs, and InitYears, InitQuarters, InitMonths and PopulateUI all
        /// enumerate it.
        /// </summary>
        private IEnumerable<FitnessActivity> filteredActivities;

        readonly IMvxNavigationService _navigationService;

        #endregion

        #region ObservableCollections

        /// <summary>
        /// Each flag is set by the matching SelectionChanged command and read and reset by the
        /// matching SelectionClicked command; a click with no change recorded before it clears that
        /// level's selection.
        /// </summary>
        bool hasTypesSelectionChanged;

        bool hasYearsSelectionChanged;

        bool hasQuartersSelectionChanged;

        bool hasMonthsSelectionChanged;


        private ObservableCollection<GenericItem> _activityTypes;

        private GenericItem _selectedActivityType;

        public GenericItem SelectedActivityType
        {
            get => _selectedActivityType;
            set
            {
                SetProperty(ref _selectedActivityType, value);
                RaisePropertyChanged(() => SelectedActivityType);
            }
        }

        #region Years

        private ObservableCollection<GenericItem> _years;

        private GenericItem _selectedYear;

        /// <summary>
        /// Also notifies IsSelectedYear and TimeSelectionText, whose values are derived from the
        /// year.
        /// </summary>
        public GenericItem SelectedYear
        {
            get => _selectedYear;
            set
            {
                SetProperty(ref _selectedYear, value);
                RaisePropertyChanged(() => IsSelectedYear);
                RaisePropertyChanged(() => SelectedYear);
                RaisePropertyChanged(() => TimeSelectionText);
            }
        }

        #endregion

        #region Quarters

        private ObservableCollection<GenericItem> _quarters;


        private GenericItem _selectedQuarter;

        public GenericItem SelectedQuarter
        {
            get => _selectedQuarter;
            set
            {
                SetProperty(ref _selectedQuarter, value);
                RaisePropertyChanged(() => SelectedQuarter);
                RaisePropertyChanged(() => TimeSelectionText);
            }
        }

        #endregion

        #region Months

        private ObservableCollection<GenericItem> _months;

        
        private GenericItem _selectedMonth;

        public GenericItem SelectedMonth
        {
            get => _selectedMonth;
            set
            {
                SetProperty(ref _selectedMonth, value);
                RaisePropertyChanged(() => SelectedMonth);
                RaisePropertyChanged(() => TimeSelectionText);
            }
        }

        #endregion

        #region GroupBy

        private ObservableCollection<SfSegmentItem> _groupBy;


        private int _selectedGroupBy;

        /// <summary>
        /// Index into the GroupBy segment list, not a grouping id; the id is read from that
        /// segment's BindingContext. InitGroupBy resets it to 0 whenever the segments are rebuilt.
        /// </summary>
        public int SelectedGroupBy
        {
            get => _selectedGroupBy;
            set
            {
                SetProperty(ref _selectedGroupBy, value);
                RaisePropertyChanged(() => SelectedGroupBy);
            }
        }
        #endregion

        #region Chart

        /// <summary>
        /// Distance per bucket, converted to the user's unit.
        /// </summary>
        private ObservableCollection<GenericItem> _activitiesDistanceOverTime;

        private ObservableCollection<GenericItem> _activitiesCountChartList;

        private ObservableCollection<GenericItem> _caloriesChartList;

        private ObservableCollection<GenericItem> _durationChartList;

        /// <summary>
        /// Holds the running distance per bucket, derived from ActivitiesDistanceOverTime in
        /// PopulateUI.
        /// </summary>
        private ObservableCollection<GenericItem> _trailDurationChartList;

        /// <summary>
        /// One entry per activity: Double1 is its distance, Double2 its distance divided by its
        /// seconds, or 0 when the seconds are 0.
        /// </summary>
        private ObservableCollection<GenericItem> _paceVsDistanceList;

        /// <summary>
        /// Number of activities per time-of-day label.
        /// </summary>
        private ObservableCollection<GenericItem> _timeOfDayList;

        #endregion

        #endregion

        #region Commands

        /// <summary>
        /// Loaded once when the view model is created, since field initializers run before the
        /// constructor body; the filters never reload it, they only narrow this sequence.
        /// </summary>
        readonly IEnumerable<FitnessActivity> allActivities = DataContext.Instance.GetAllFitnessActivities(int.MaxValue);

        public MvxCommand OpenPremiumCommand => new MvxCommand(OpenPremiumCommandImplementation);

        public MvxCommand TypesSelectionChanged => new MvxCommand(TypesSelectionChangedImplementation);

        public MvxCommand YearsSelectionChanged => new MvxCommand(YearsSelectionChangedImplementation);

        public MvxCommand QuartersSelectionChanged => new MvxCommand(QuartersSelectionChangedImplementation);

        public MvxCommand MonthsSelectionChanged => new MvxCommand(MonthsSelectionChangedImplementation);


        public MvxCommand TypesSelectionClicked => new MvxCommand(TypesSelectionClickedImplementation);

        public MvxCommand YearsSelectionClicked => new MvxCommand(YearsSelectionClickedImplementation);

        public MvxCommand QuartersSelectionClicked => new MvxCommand(QuartersSelectionClickedImplementation);

        public MvxCommand MonthsSelectionClicked => new MvxCommand(MonthsSelectionClickedImplementation);


        public MvxCommand GroupBySelectionChanged => new MvxCommand(GroupBySelectionChangedImplementation);

        #endregion

        #region Constructors, destructors and operators

        public ReportingViewModel(IMvxNavigationService navigationService) : base("Reporting.json")
        {
            _navigationService = navigationService;
            // Splits the comma-separated label text into the array that GroupByDayPart indexes
            // with DayPart values.
            dayPart = this.TextResource["String_Seasons"].Split(',');

            // GroupByDayPart reads indices up to 3, so with fewer than four parts the four
            // built-in labels are used instead.
            if (dayPart.Length < 4)
                dayPart = new string[] { "morning-", "afternoon-", "evening-", "night-" };

        }

        public override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// Runs the full initialisation each time the view appears. The first filter pass is needed
        /// because InitYears, InitQuarters and InitMonths enumerate filteredActivities, which is
        /// null before it. InitQuarters and InitMonths then clear the season and month selections,
        /// so the query is rebuilt before PopulateUI to match them. InitGroupBy must come before
        /// PopulateUI, because the bucket helpers index GroupBy[SelectedGroupBy].
        /// </summary>
        public async override void ViewAppeared()
        {
            base.ViewAppeared();

            await this.InitFilteredActivityList();
            await this.InitActivityTypes();
            await this.InitYears();
            await this.InitQuarters();
            await this.InitMonths();
            await this.InitGroupBy();

            await this.InitFilteredActivityList();
            await this.PopulateUI();
        }

        #endregion

        #region Commands implementation

        #region Premium

        void OpenPremiumCommandImplementation()
        {
            _navigationService.Navigate<PremiumViewModel>();
        }

        #endregion

        #region SelectionChanged

        void TypesSelectionChangedImplementation()
        {
            hasTypesSelectionChanged = true;

        }

        void YearsSelectionChangedImplementation()
        {
            hasYearsSelectionChanged = true;
        }

        void QuartersSelectionChangedImplementation()
        {
            hasQuartersSelectionChanged = true;
        }

        void MonthsSelectionChangedImplementation()
        {
            hasMonthsSelectionChanged = true;
        }

        #endregion

        #region SelectionClicked

        /// <summary>
        /// Clears year, season and month because their choices depend on the type, rebuilds the
        /// query and refills only the year list before regrouping and recomputing. A click with no
        /// prior change sets the type to null, so all types are included again.
        /// </summary>
        async void TypesSelectionClickedImplementation()
        {
            if(!hasTypesSelectionChanged)
                this.SelectedActivityType = null;
            this.SelectedYear = null;
            this.SelectedQuarter = null;
            this.SelectedMonth = null;

            // Filtering has to precede InitYears, which builds its list from the new query.
            await this.InitFilteredActivityList();
            await this.InitYears();
            await this.InitGroupBy();
            await this.PopulateUI();

            hasTypesSelectionChanged = false;
        }

        /// <summary>
        /// Keeps or clears the year, always clears season and month, then refills the season and
        /// month lists from the year-filtered query before regrouping.
        /// </summary>
        async void YearsSelectionClickedImplementation()
        {
            if (!hasYearsSelectionChanged)
                this.SelectedYear = null;
            this.SelectedQuarter = null;
            this.SelectedMonth = null;

            await this.InitFilteredActivityList();
            await this.InitQuarters();
            await this.InitMonths();
            await this.InitGroupBy();
            await this.PopulateUI();

            hasYearsSelectionChanged = false;
        }

        /// <summary>
        /// Keeps or clears the season, clears the month and refills the month list from the query
        /// filtered by the season.
        /// </summary>
        async void QuartersSelectionClickedImplementation()
        {
            if (!hasQuartersSelectionChanged)
                this.SelectedQuarter = null;
            this.SelectedMonth = null;

            await this.InitFilteredActivityList();
            await this.InitMonths();
            await this.InitGroupBy();
            await this.PopulateUI();

            hasQuartersSelectionChanged = false;
        }

        /// <summary>
        /// Only the segments and the figures depend on the month, so no option list is rebuilt at
        /// this level.
        /// </summary>
        async void MonthsSelectionClickedImplementation()
        {
            if (!hasMonthsSelectionChanged)
                this.SelectedMonth = null;

            await this.InitFilteredActivityList();
            await this.InitGroupBy();
            await this.PopulateUI();

            hasMonthsSelectionChanged = false;
        }

        #endregion

        #region GroupBy

        /// <summary>
        /// A new grouping only moves bucket boundaries, so the filtered query is kept and only the
        /// figures are recomputed.
        /// </summary>
        async void GroupBySelectionChangedImplementation()
        {
            await this.PopulateUI();
        }

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Short-circuits to false for an unauthenticated user without reading User.
        /// </summary>
        public bool IsPremium => UserManager.Instance.IsAuthenticated && UserManager.Instance.User.IsPremium;
        public bool IsntPremium => !IsPremium;
        /// <summary>
        /// Joins month name, season name and year with spaces, leaving out any that are unset; Trim
        /// drops the spaces at the ends, so a year alone gives just the year text.
        /// </summary>
        public string TimeSelectionText
        {
            get
            {
                var r = "";

                if (this.SelectedMonth != null)
                {
                    // Year 2000 only supplies a valid date so that the current culture's full
                    // month name can be formatted.
                    r += new DateTime(2000, this.SelectedMonth.Integer1, 1).ToString("MMMM");
                }

                r += " ";

                if (this.SelectedQuarter != null)
                {
                    r += this.SelectedQuarter.String1;
                }

                r += " ";

                if (this.SelectedYear != null)
                {
                    r += this.SelectedYear.String1;
                }

                return r.Trim();
            }
        }

        public string UnitDistance => Converters.Unit_ToDistanceString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units);

        public string TotalDistance { get; set; }

        public string TotalTime { get; set; }

        /// <summary>
        /// Appends the selected type's name in parentheses; a type named Run gives the total time
        /// label followed by " (Run)".
        /// </summary>
        public string TotalTimeBottonText
        {
            get
            {
                string itemName = TextResource["String_TotalTime"];
                if (SelectedActivityType != null)
                {
                    itemName += " (" + SelectedActivityType.String1 + ")";
                }

                return itemName;
            }
        }

        public string TotalCalories { get; set; }

        public string TotalActivities { get; set; }

        public string MostActiveDayOfWeek { get; set; }

        public string AvgDistancePerActivity { get; set; }

        public ObservableCollection<GenericItem> ActivityTypes
        {
            get => _activityTypes;
            set => SetProperty(ref _activityTypes, value);
        }

        public bool IsSelectedActivityType => _activityTypes != null && _selectedActivityType != null;

        #region Years

        public ObservableCollection<GenericItem> Years
        {
            get => _years;
            set => SetProperty(ref _years, value);
        }

        /// <summary>
        /// False until InitQuarters has found at least one season, which needs a selected year.
        /// </summary>
        public bool QuartersExist => _quarters != null && _quarters.Count > 0;
        public bool IsSelectedYear => _years != null && _selectedYear != null;
        #endregion

        #region Quarters

        public ObservableCollection<GenericItem> Quarters
        {
            get => _quarters;
            set => SetProperty(ref _quarters, value);
        }
        #endregion

        #region Months

        public ObservableCollection<GenericItem> Months
        {
            get => _months;
            set => SetProperty(ref _months, value);
        }

        #endregion

        #region GroupBy

        public ObservableCollection<SfSegmentItem> GroupBy
        {
            get => _groupBy;
            set => SetProperty(ref _groupBy, value);
        }
        #endregion

        /// <summary>
        /// Checks the full stored list, not the filtered one, so filters alone never make this
        /// true.
        /// </summary>
        public bool NoActivities
        {
            get
            {
                if (this.allActivities == null) return true;
                return this.allActivities.Count() == 0;
            }
        }

        #region Chart
        public string ActivitiesDistanceOverTimeText => TextResource["String_Chart"] + " (" + Converters.Unit_ToDistanceString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units) + ")";
        public ObservableCollection<GenericItem> ActivitiesDistanceOverTime
        {
            get => _activitiesDistanceOverTime;
            set => SetProperty(ref _activitiesDistanceOverTime, value);
        }

        public ObservableCollection<GenericItem> ActivitiesCountChartList
        {
            get => _activitiesCountChartList;
            set => SetProperty(ref _activitiesCountChartList, value);
        }

        public ObservableCollection<GenericItem> CaloriesChartList
        {
            get => _caloriesChartList;
            set => SetProperty(ref _caloriesChartList, value);
        }

        public ObservableCollection<GenericItem> DurationChartList
        {
            get => _durationChartList;
            set => SetProperty(ref _durationChartList, value);
        }

        public ObservableCollection<GenericItem> TrailDurationChartList
        {
            get => _trailDurationChartList;
            set => SetProperty(ref _trailDurationChartList, value);
        }

        public ObservableCollection<GenericItem> PaceVsDistanceList
        {
            get => _paceVsDistanceList;
            set => SetProperty(ref _paceVsDistanceList, value);
        }
        #endregion
        #region CountByType
        public ObservableCollection<GenericItem> TimeOfDayList
        {
            get => _timeOfDayList;
            set => SetProperty(ref _timeOfDayList, value);
        }
        #endregion
        #endregion

        #region Public methods

        /// <summary>
        /// Converts a stored distance to the user's unit and appends the unit suffix.
        /// </summary>
        public string FormatDistance(double distance)
        {
            return Converters.Distance_ToUnits_ToString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, distance) + Converters.Unit_ToDistanceString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units);
        }

        /// <summary>
        /// Takes a speed in distance per second, as stored in PaceVsDistanceList.Double2, and
        /// passes its reciprocal, seconds per distance, to the pace converter; a zero speed yields
        /// an empty string instead of a division by zero.
        /// </summary>
        public string FormatPace(double speed)
        {
            if (speed == 0d)
                return "";
            else
                return Converters.Pace_ToUnits_ToString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, 1/speed);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// One entry per distinct type in the full list, in order of first occurrence, with an
        /// embedded image whose resource name ends in the type id. Reading allActivities rather
        /// than the filtered query keeps every type on offer while other filters are set.
        /// </summary>
        private async Task InitActivityTypes()
        {

            _activityTypes = new ObservableCollection<GenericItem>();
            foreach (var item in this.allActivities.GroupBy(p => p.FitnessActivityTypeId).Select(g => g.First()).ToList())
            {
                this._activityTypes.Add(new GenericItem()
                {
                        ImageSourceForms = ImageSource.FromResource("BravoLia.Runner.Commons.ViewModels.Resources.Image.Activities." + item.FitnessActivityTypeId.ToString() + ".png"),
                        String1 = BravoLia.Commons.Models.TypeLists.FitnessActivityType.GetTypeById(item.FitnessActivityTypeId).TraslatedName,
                        Integer1 = item.FitnessActivityTypeId
                });
            }

            await RaisePropertyChanged(() => ActivityTypes);

            await Task.Delay(0);
        }

        /// <summary>
        /// One entry per distinct start year in the filtered query, in order of first occurrence,
        /// not sorted; callers clear the lower levels first, so the list reflects the type filter
        /// only.
        /// </summary>
        private async Task InitYears()
        {

            _years = new ObservableCollection<GenericItem>();
            foreach (var item in this.filteredActivities.GroupBy(p => p.StartDate.Year).Select(g => g.First()).ToList())
            {
                this._years.Add(new GenericItem()
                {
                    String1 = item.StartDate.Year.ToString(),
                    Integer1 = item.StartDate.Year
                });
            }

            await RaisePropertyChanged(() => Years);
        }

        /// <summary>
        /// Rebuilds the season list for the selected year; with no year it stays empty.
        /// SelectedQuarter is always cleared at the end, so a caller must filter again if a season
        /// had been applied.
        /// </summary>
        private async Task InitQuarters()
        {
            _quarters = new ObservableCollection<GenericItem>();

            if (this.SelectedYear != null)
            {
                // Activities before 21 March of the selected year, taken at zero UTC offset, add
                // no entry to the season list.
                var beginSpring = new DateTimeOffset(this.SelectedYear.Integer1, 3, 21, 0, 0, 0, new TimeSpan());

                // Seasons are keyed by the number Date_ToSeason returns for the hemisphere
                // setting; that number goes into Integer1 and is later passed back to
                // Date_ToSeasonBeginDate and Date_ToSeasonEndDate.
                foreach (var item in this.filteredActivities.Where(a => a.StartDate >= beginSpring).GroupBy(p => Converters.Date_ToSeason(p.StartDate, LocalSettings.Instance.IsSouthernHemisphere)).Select(g => g.First()).ToList())
                {
                    this._quarters.Add(new GenericItem()
                    {
                        String1 = dateToSeasonText(item.StartDate, LocalSettings.Instance.IsSouthernHemisphere),
                        Integer1 = Converters.Date_ToSeason(item.StartDate, LocalSettings.Instance.IsSouthernHemisphere)
                    });
                }
            }
            
            await RaisePropertyChanged(() => Quarters);
            await RaisePropertyChanged(() => QuartersExist);

            this.SelectedQuarter = null;

            await Task.Delay(0);

        }

        /// <summary>
        /// Months are keyed by month number only, so without a year one entry stands for that month
        /// across all years, matching the month-only test in InitFilteredActivityList.
        /// </summary>
        private async Task InitMonths()
        {
            _months = new ObservableCollection<GenericItem>();

            foreach (var item in this.filteredActivities.GroupBy(p => p.StartDate.Month).Select(g => g.First()).ToList())
            {
                var genericItem = new GenericItem();
                genericItem.Integer1 = item.StartDate.Month;
                genericItem.String1 = new DateTime(2000, item.StartDate.Month, 1).ToString("MMM");
                // A month whose activity falls in a year other than the selected one gets a
                // two-digit year suffix, so a January from a year ending in 24 is labelled Jan 24
                // in English.
                if (SelectedYear != null)
                {
                    if (item.StartDate.Year != SelectedYear.Integer1)
                    {
                        genericItem.String1 = genericItem.String1 + " " + item.StartDate.Year.ToString().Substring(2, 2);
                    }
                }
                this._months.Add(genericItem);
            }

            await RaisePropertyChanged(() => Months);
            // Clears the month after each rebuild, so the caller's next filter pass runs without
            // one.
            this.SelectedMonth = null;

            await Task.Delay(0);
        }

        /// <summary>
        /// Builds the grouping segments the current selection allows: with no year, year and month;
        /// with a year alone, month, week and day; with a year and a season or month, week and day.
        /// Any season or month also adds week and day even when no year is set. SelectedGroupBy is
        /// reset to 0, so the first segment becomes the active grouping.
        /// </summary>
        private async Task InitGroupBy()
        {
            _groupBy = new ObservableCollection<SfSegmentItem>();

            if (this.SelectedYear == null)
                _groupBy.Add(new SfSegmentItem { Text = TextResource["ButtonAppBar_365"], BindingContext = GROUPBY_YEAR });

            if (this.SelectedYear == null || 
                            (this.SelectedYear != null && this.SelectedQuarter == null && this.SelectedMonth == null))
                _groupBy.Add(new SfSegmentItem { Text = TextResource["ButtonAppBar_31"], BindingContext = GROUPBY_MONTH });

            if (this.SelectedYear != null || this.SelectedQuarter != null || this.SelectedMonth != null)
                _groupBy.Add(new SfSegmentItem { Text = TextResource["ButtonAppBar_7"], BindingContext = GROUPBY_WEEK });

            if (this.SelectedYear != null || this.SelectedQuarter != null || this.SelectedMonth != null)
                _groupBy.Add(new SfSegmentItem { Text = TextResource["ButtonAppBar_1"], BindingContext = GROUPBY_DAY });


            await RaisePropertyChanged(() => GroupBy);

            this.SelectedGroupBy = 0;

            await Task.Delay(0);
        }

        /// <summary>
        /// Each Where clause reads the selection properties when the query is enumerated, not when
        /// it is built, while the season bounds are fixed here. Which clauses exist is decided now,
        /// so the query must be rebuilt whenever selections change, which every click handler does
        /// after clearing them.
        /// </summary>
        private async Task InitFilteredActivityList()
        {
            IEnumerable<FitnessActivity> act = this.allActivities;

            if (this.SelectedActivityType != null)
            {
                act = act.Where(a => a.FitnessActivityTypeId == this.SelectedActivityType.Integer1);
            }

            // A season needs SelectedYear because its bounds come from both; in that case the
            // season range, begin included and end excluded, replaces the plain year test.
            if (this.SelectedQuarter != null)
            {
                var begin = Converters.Date_ToSeasonBeginDate(this.SelectedQuarter.Integer1,
                                                        this.SelectedYear.Integer1, LocalSettings.Instance.IsSouthernHemisphere);

                var end = Converters.Date_ToSeasonEndDate(this.SelectedQuarter.Integer1,
                                                        this.SelectedYear.Integer1, LocalSettings.Instance.IsSouthernHemisphere);

                act = act.Where(a => a.StartDate >= begin && a.StartDate < end);
            }
            else if (this.SelectedYear != null)
            {
                act = act.Where(a => a.StartDate.Year == this.SelectedYear.Integer1);
            }

            // The month is tested by number only and adds to the year or season test above.
            if (this.SelectedMonth != null)
            {
                act = act.Where(a => a.StartDate.Month == this.SelectedMonth.Integer1);
            }

            this.filteredActivities = act;

            await Task.Delay(0);
        }

        /// <summary>
        /// Recomputes every total and series from filteredActivities. Each series is grouped with
        /// GroupByDateFilter and labelled with DateToAxisText, both of which read the active
        /// segment, so InitGroupBy must have produced a non-empty list before this runs.
        /// </summary>
        private async Task PopulateUI()
        {
            var actTotalDistance = this.filteredActivities
                                    .Sum(a => a.TotalDistance);

            this.TotalDistance = Converters.Distance_ToUnits_ToString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, actTotalDistance);
            await RaisePropertyChanged(() => TotalDistance);

            var actTotalTime = this.filteredActivities
                                .Sum(a => a.TotalSeconds);

            // Seconds are truncated to int; precision 2 keeps the two largest units between weeks
            // and milliseconds, so 93784 seconds gives 1 day, 2 hours in English.
            this.TotalTime = new TimeSpan(0, 0, 0, (int)actTotalTime, 0)
                    .Humanize(2, null, Humanizer.Localisation.TimeUnit.Week, Humanizer.Localisation.TimeUnit.Millisecond, ", ", false);

            await RaisePropertyChanged(() => TotalTime);
            await RaisePropertyChanged(() => TotalTimeBottonText);


            var actTotalCalories = this.filteredActivities
                                .Sum(a => a.TotalCalories);

            this.TotalCalories = actTotalCalories.ToString();

            await RaisePropertyChanged(() => TotalCalories);

            // Kept as a double and reused as the divisor for the average distance below.
            var actTotalCount = (double)this.filteredActivities.Count();
            this.TotalActivities = actTotalCount.ToString();

            await RaisePropertyChanged(() => TotalActivities);

            // Buckets by period start; DateTime1 is the earliest start in each bucket and is what
            // populateObservableCollectionDateTime uses for the range when no year is selected.
            var ActivitiesDistanceOverTimeCollection = this.filteredActivities.GroupBy(a => GroupByDateFilter(a.StartDate)).Select(row => new GenericItem
            {
                String1 = DateToAxisText(row.Key),
                Double1 = Converters.Distance_ToUnits((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, row.Sum(r => r.TotalDistance)),
                DateTime1 = row.Min(r => r.StartDate).DateTime
            });

            // Null when no activity passed the filters, which the loop below checks for.
            this.ActivitiesDistanceOverTime = populateObservableCollectionDateTime(ActivitiesDistanceOverTimeCollection.ToList());

            double accDistance = 0;
            this.TrailDurationChartList = new ObservableCollection<GenericItem>();
            if (this.ActivitiesDistanceOverTime != null)
            {
                // Walks from the last bucket to the first, adding each distance and inserting at
                // the front, so each entry holds the sum from itself to the end of the list;
                // distances 5, 0, 3 become 8, 3, 3.
                for (int i = this.ActivitiesDistanceOverTime.Count() - 1; i >= 0; i--)
                {
                    var item = this.ActivitiesDistanceOverTime[i];
                    accDistance += item.Double1;
                    this.TrailDurationChartList.Insert(0, new GenericItem
                    {
                        String1 = item.String1,
                        DateTime1 = item.DateTime1,
                        Double1 = accDistance
                    });
                }
            }

            var ActivitiesCountChart = this.filteredActivities.GroupBy(a => GroupByDateFilter(a.StartDate)).Select(row => new GenericItem
            {
                String1 = DateToAxisText(row.Key),
                Double1 = row.Count(),
                DateTime1 = row.Min(r => r.StartDate).DateTime
            });

            this.ActivitiesCountChartList = populateObservableCollectionDateTime(ActivitiesCountChart.ToList());

            var CaloriesChart = this.filteredActivities.GroupBy(a => GroupByDateFilter(a.StartDate)).Select(row => new GenericItem
            {
                String1 = DateToAxisText(row.Key),
                Double1 = row.Sum(r => r.TotalCalories),
                DateTime1 = row.Min(r => r.StartDate).DateTime
            });

            this.CaloriesChartList = populateObservableCollectionDateTime(CaloriesChart.ToList());

            // Seconds divided by 3600 give hours, so 5400 seconds becomes 1.5.
            var DurationChart = this.filteredActivities.GroupBy(a => GroupByDateFilter(a.StartDate)).Select(row => new GenericItem
            {
                String1 = DateToAxisText(row.Key),
                Double1 = row.Sum(r => r.TotalSeconds) / 60f / 60f,
                DateTime1 = row.Min(r => r.StartDate).DateTime
            });

            this.DurationChartList = populateObservableCollectionDateTime(DurationChart.ToList());

            var PaceVsDistanceCollection = this.filteredActivities.Select(a => new GenericItem { Double1 = a.TotalDistance, Double2 = a.TotalSeconds != 0 ? a.TotalDistance / a.TotalSeconds : 0 });
            this.PaceVsDistanceList = new ObservableCollection<GenericItem>(PaceVsDistanceCollection);

            // Only labels that occur get an entry, and the 0–6 and 21–24 hour ranges share the
            // night label, so they fall into one entry.
            var TimeOfDayCollection = this.filteredActivities
                .GroupBy(a => GroupByDayPart(a.StartDate))
                .Select(row => new GenericItem
                {
                    String1 = row.Key,
                    Double1 = row.Count()
                });

            this.TimeOfDayList = new ObservableCollection<GenericItem>(TimeOfDayCollection);

            // Days are grouped by localized name; OrderByDescending is stable, so on a tie the day
            // whose first activity comes earliest in the query wins, and an empty query yields
            // null and then an empty string.
            var MostActiveDayOfWeek = this.filteredActivities
                .GroupBy(a => GroupByDayOfWeek(a.StartDate))
                .Select(row => new GenericItem
                {
                    String1 = row.Key,
                    Double1 = row.Count()
                })
                .OrderByDescending(g => g.Double1)
                .FirstOrDefault();


            this.MostActiveDayOfWeek = MostActiveDayOfWeek?.String1.ToLower() ?? "";

            await RaisePropertyChanged(() => this.MostActiveDayOfWeek);

            var AvgDistancePerActivity = actTotalDistance / actTotalCount;

            this.AvgDistancePerActivity = Converters.Distance_ToUnits_ToString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, AvgDistancePerActivity) + Converters.Unit_ToDistanceString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units);

            await RaisePropertyChanged(() => this.AvgDistancePerActivity);

            await Task.Delay(0);
        }
        /// <summary>
        /// Writes a heading and one line per item, with its date, label and value, to
        /// System.Diagnostics.Trace.
        /// </summary>
        private void _dump(string v, IEnumerable<GenericItem> list)
        {
            Trace.WriteLine("******" + v + "******");
            foreach (var item in list)
            {
                Trace.WriteLine($"{item.DateTime1} {item.String1} {item.Double1}");
            }
        }

        /// <summary>
        /// Fills gaps so every bucket in the shown range has an entry. The range is the data's own
        /// earliest to latest bucket dates with no year, the whole year with a year alone, the
        /// season bounds with a season, or the month with a month. It walks back from the
        /// normalized end one bucket at a time and, at position i, keeps the item whose label
        /// matches the walk or inserts a zero item there. Matching is by position, so input is
        /// expected in the walk's newest-first order.
        /// </summary>
        private ObservableCollection<GenericItem> populateObservableCollectionDateTime(List<GenericItem> dataCollection)
        {

            if (dataCollection == null || dataCollection.Count == 0)
                return null;

            DateTime begin, end;

            if (this.SelectedYear == null)
            {
                begin = dataCollection.Min(a => a.DateTime1);
                end = dataCollection.Max(a => a.DateTime1);
            }
            else if (this.SelectedYear != null && this.SelectedQuarter == null && this.SelectedMonth == null)
            {
                begin = new DateTime(SelectedYear.Integer1, 1, 1);
                // Day 31 from GROUPBY_MONTH gives December 31; with month grouping the walk then
                // runs Dec 31, Nov 30, Oct 30 and so on, one label per month down to January.
                end = new DateTime(SelectedYear.Integer1, 12, GROUPBY_MONTH);
            }
            else if (this.SelectedYear != null && this.SelectedQuarter != null && this.SelectedMonth == null)
            {
                begin = Converters.Date_ToSeasonBeginDate(this.SelectedQuarter.Integer1,
                                                         this.SelectedYear.Integer1, LocalSettings.Instance.IsSouthernHemisphere);

                end = Converters.Date_ToSeasonEndDate(this.SelectedQuarter.Integer1,
                                                        this.SelectedYear.Integer1, LocalSettings.Instance.IsSouthernHemisphere);
            }
            else if (this.SelectedYear != null && this.SelectedMonth != null)
            {
                begin = new DateTime(SelectedYear.Integer1, SelectedMonth.Integer1, 1);
                end = new DateTime(SelectedYear.Integer1, SelectedMonth.Integer1, DateTime.DaysInMonth(SelectedYear.Integer1, SelectedMonth.Integer1));
            }
            else
            {
                return null;
            }


            int i;
            var current = normalizeDateByFilter(end);
            var axisText = "";
            for (i = 0; current >= begin; i++)
            {
                axisText = DateToAxisText(current);
                // An index past the end also gets an inserted item, so buckets older than any data
                // are still added.
                if (i >= dataCollection.Count() || dataCollection[i].String1 != axisText)
                    dataCollection.Insert(i, new GenericItem
                    {
                        String1 = axisText,
                        DateTime1 = current,
                        Double1 = 0
                    });
                // The loop stops once a step goes below begin; items after the last visited
                // position are left unchanged.
                current = decreaseDateByFilter(current);
            }

            return new ObservableCollection<GenericItem>(dataCollection);
        }

        /// <summary>
        /// Maps a date to the start of its bucket for the active segment: January 1, the first of
        /// the month, the Monday on or before it, or the day itself, so a Thursday with week
        /// grouping gives the Monday three days earlier. The DateTime result converts implicitly to
        /// DateTimeOffset.
        /// </summary>
        private DateTimeOffset GroupByDateFilter(DateTimeOffset date)
        {
            int groupBy = (int)this.GroupBy[SelectedGroupBy].BindingContext;

            switch (groupBy)
            {
                case GROUPBY_YEAR:
                    return new DateTime(date.Year, 1, 1);

                case GROUPBY_MONTH:
                    return new DateTime(date.Year, date.Month, 1);

                case GROUPBY_WEEK:
                    DateTime retVal;
                    // The Monday test keeps a Monday as its own week start instead of moving it to
                    // the week before.
                    if (date.DateTime.DayOfWeek == DayOfWeek.Monday)
                        retVal = new DateTime(date.Year, date.Month, date.Day);
                    else
                    {
                        var prev = date.DateTime.Previous(DayOfWeek.Monday);

                        retVal = new DateTime(prev.Year, prev.Month, prev.Day);
                    };
                    return retVal;

                case GROUPBY_DAY:
                default:
                    return new DateTime(date.Year, date.Month, date.Day);
            }
        }

        /// <summary>
        /// Hours 0–6 and 21–24 give the night label, 6–12 morning, 12–18 afternoon and 18–21
        /// evening; each upper bound is exclusive, so exactly 06:00 counts as morning.
        /// </summary>
        private string GroupByDayPart(DateTimeOffset date)
        {
            TimeSpan time = date.TimeOfDay;

            if (time < new TimeSpan(6, 0, 0))
                return dayPart[(int)DayPart.Night];
            if (time < new TimeSpan(12, 0, 0))
                return dayPart[(int)DayPart.Morning];
            else if (time < new TimeSpan(18, 0, 0))
                return dayPart[(int)DayPart.Afternoon];
            else if (time < new TimeSpan(21, 0, 0))
                return dayPart[(int)DayPart.Evening];
            else
                return dayPart[(int)DayPart.Night];
        }

        /// <summary>
        /// Uses the current culture's day name, so the labels follow the device language.
        /// </summary>
        private string GroupByDayOfWeek(DateTimeOffset date)
        {
            return DateTimeFormatInfo.CurrentInfo.GetDayName(date.Date.DayOfWeek);
        }

        /// <summary>
        /// Week and day buckets share the dd MMM format, so a week bucket is labelled by its
        /// Monday.
        /// </summary>
        private string DateToAxisText(DateTimeOffset date)
        {
            int groupBy = (int)this.GroupBy[SelectedGroupBy].BindingContext;

            switch (groupBy)
            {
                case GROUPBY_YEAR:
                    return $"{date.Year}";

                case GROUPBY_MONTH:
                    return date.ToString("MMM yy");

                case GROUPBY_WEEK:
                    return date.ToString("dd MMM");

                case GROUPBY_DAY:
                default:
                    return date.ToString("dd MMM");
            }
        }

        /// <summary>
        /// Season numbers 0 to 3 give the spring, summer, autumn and winter texts; any other number
        /// falls through to winter.
        /// </summary>
        private string dateToSeasonText(DateTimeOffset date, bool ofSouthernHemisphere)
        {
            switch (Converters.Date_ToSeason(date, ofSouthernHemisphere))
            {
                case 0:
                    return TextResource["String_SeasonSpring"];
                case 1:
                    return TextResource["String_SeasonSummer"];
                case 2:
                    return TextResource["String_SeasonAutumn"];
                case 3:
                default:
                    return TextResource["String_SeasonWinter"];
            }
        }

        /// <summary>
        /// Snaps to the bucket start first, so a week step from a Thursday lands on the Monday of
        /// the previous week rather than on another Thursday.
        /// </summary>
        private DateTime decreaseDateByFilter(DateTime date)
        {
            int groupBy = (int)this.GroupBy[SelectedGroupBy].BindingContext;

            date = normalizeDateByFilter(date);

            switch (groupBy)
            {
                case GROUPBY_YEAR:
                    return date.AddYears(-1);

                case GROUPBY_MONTH:
                    return date.AddMonths(-1);

                case GROUPBY_WEEK:
                    return date.AddDays(-7);

                case GROUPBY_DAY:
                default:
                    return date.AddDays(-1);
            }
        }

        /// <summary>
        /// Only week grouping moves the date; the other groupings are matched by label, so the day
        /// within the month or year does not affect the result.
        /// </summary>
        private DateTime normalizeDateByFilter(DateTime date)
        {
            int groupBy = (int)this.GroupBy[SelectedGroupBy].BindingContext;

            switch (groupBy)
            {
                case GROUPBY_YEAR:
                    return date;

                case GROUPBY_MONTH:
                    return date;

                case GROUPBY_WEEK:
                    return date.DayOfWeek == DayOfWeek.Monday ? date : date.Previous(DayOfWeek.Monday);

                case GROUPBY_DAY:

                default:
                    return date;
            }
        }

        #endregion
    }

    #endregion
}
