using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Commons.Models.Utilities;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Database;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.Models.Reporting;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace BravoLia.Runner.Commons.ViewModels
{
    /// <summary>
    /// Home page: the summary rows and weekly charts built by Stats, the GPS and battery warning,
    /// and the ways to start a run. Everything is rebuilt on each resume.
    /// </summary>
    public class MainPageViewModel : BaseViewModel
    {
        /// <summary>
        /// The charts cover the weeks of the current month and the two months before it.
        /// </summary>
        private const int CHART_MONTHS = 3;

        private readonly IMvxNavigationService _navigationService;

        private ObservableCollection<GenericItem> _summaries = new ObservableCollection<GenericItem>();
        private ObservableCollection<MainPageChartItem> _charts = new ObservableCollection<MainPageChartItem>();
        private List<GenericItem> _caloriesChartList = new List<GenericItem>();
        private string _gpsAndBatteryMessage = string.Empty;

        public MainPageViewModel(IMvxNavigationService navigationService) : base("MainPage.json")
        {
            _navigationService = navigationService;
        }

        #region Bindings

        public bool IsPremium => UserManager.Instance.IsAuthenticated && UserManager.Instance.User.IsPremium;

        /// <summary>
        /// One row a period (this month, this year, all time): distance, activities, calories.
        /// </summary>
        public ObservableCollection<GenericItem> Summaries
        {
            get => _summaries;
            set => SetProperty(ref _summaries, value);
        }

        public ObservableCollection<MainPageChartItem> Charts
        {
            get => _charts;
            set => SetProperty(ref _charts, value);
        }

        /// <summary>
        /// Calories a week; the page's calories chart reads it under this name.
        /// </summary>
        public List<GenericItem> CaloriesChartList
        {
            get => _caloriesChartList;
            set => SetProperty(ref _caloriesChartList, value);
        }

        /// <summary>
        /// Empty when location is allowed and the app is spared from battery optimization.
        /// </summary>
        public string GPSandBatteryMessage
        {
            get => _gpsAndBatteryMessage;
            set
            {
                SetProperty(ref _gpsAndBatteryMessage, value);
                RaisePropertyChanged(() => ShowGPSandBatteryMessage);
            }
        }

        public bool ShowGPSandBatteryMessage => !string.IsNullOrEmpty(GPSandBatteryMessage);

        #endregion

        #region Commands

        public MvxCommand RefreshGPSandBatteryMessageCommand => new MvxCommand(RefreshGPSandBatteryMessageCommandImplementation);

        /// <summary>
        /// Asks for what the warning names: the location consent first, then the battery setting.
        /// </summary>
        public MvxCommand GPSandBatteryMessageCommand => new MvxCommand(GPSandBatteryMessageCommandImplementation);

        public MvxCommand<int> ResumeCommand => new MvxCommand<int>(ResumeCommandImplementation);

        public MvxCommand StartCommand => new MvxCommand(StartCommandImplementation);

        public MvxCommand FastStartCommand => new MvxCommand(FastStartCommandImplementation);

        public MvxCommand GoToPremiumCommand => new MvxCommand(GoToPremiumCommandImplementation);

        private void RefreshGPSandBatteryMessageCommandImplementation()
        {
            if (!Mvx.IoCProvider.Resolve<IGps>().IsGpsSupported())
                GPSandBatteryMessage = TextSource.GetText("String_GPSNotAllowed");
            else if (!Mvx.IoCProvider.Resolve<IBatteryManager>().IsIgnoringBatteryOptimizations)
                GPSandBatteryMessage = TextSource.GetText("String_BatteryOptimized");
            else
                GPSandBatteryMessage = string.Empty;
        }

        private void GPSandBatteryMessageCommandImplementation()
        {
            var gps = Mvx.IoCProvider.Resolve<IGps>();
            if (!gps.IsGpsSupported())
                gps.AcquireGpsConsent();
            else if (!Mvx.IoCProvider.Resolve<IBatteryManager>().IsIgnoringBatteryOptimizations)
                Mvx.IoCProvider.Resolve<IDeviceInformation>().DisableBatteryOptimization();

            RefreshGPSandBatteryMessageCommandImplementation();
        }

        /// <summary>
        /// The delay lets the page finish appearing before the data is read.
        /// </summary>
        private async void ResumeCommandImplementation(int taskdelay = 0)
        {
            await Task.Delay(taskdelay);

            var stats = new Stats();
            var units = (UnitType.UnitsTypeEnum)UserManager.Instance.User.Units;

            Summaries = new ObservableCollection<GenericItem>
            {
                SummaryItem(stats, Stats.FilterType.LastMonth, TextSource.GetText("String_ThisMonth"), units, Converters.ColorYellowPrinovo),
                SummaryItem(stats, Stats.FilterType.CurrentYear, TextSource.GetText("String_ThisYear"), units, Converters.ColorOrangePrinovo),
                SummaryItem(stats, Stats.FilterType.All, TextSource.GetText("String_AllTime"), units, Converters.ColorGreenPrinovo)
            };

            var start = stats.GetLastMonthDate(CHART_MONTHS);
            var distances = stats.CalculateStatsGroupByWeek(DataContext.Instance, Stats.ChartType.Distances, start);
            var activities = stats.CalculateStatsGroupByWeek(DataContext.Instance, Stats.ChartType.Activities, start);
            var calories = stats.CalculateStatsGroupByWeek(DataContext.Instance, Stats.ChartType.Calories, start);

            Charts = new ObservableCollection<MainPageChartItem>
            {
                ChartItem(string.Format(TextSource.GetText("String_DistancePerWeek"), Converters.Unit_ToDistanceString(units)), Converters.ColorYellowPrinovo, ChartData(distances.Distances, distances.LabelFormat)),
                ChartItem(TextSource.GetText("String_ActivitiesPerWeek"), Converters.ColorGreenPrinovo, ChartData(activities.Activities, activities.LabelFormat))
            };
            CaloriesChartList = ChartData(calories.Calories, calories.LabelFormat);

            await RaisePropertyChanged(() => IsPremium);
        }

        /// <summary>
        /// The pre-run screen, where the activity and the plan are chosen.
        /// </summary>
        private void StartCommandImplementation()
        {
            _navigationService.Navigate<StartViewModel>();
        }

        /// <summary>
        /// Runs at once with the choices already saved.
        /// </summary>
        private void FastStartCommandImplementation()
        {
            _navigationService.Navigate<RunningViewModel>();
        }

        private void GoToPremiumCommandImplementation()
        {
            _navigationService.Navigate<PremiumViewModel>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Stats answers the summary through its event, raised before CalculateStatsSummary
        /// returns. A tap on the row opens the statistics page; the row has no activity key.
        /// </summary>
        private GenericItem SummaryItem(Stats stats, Stats.FilterType filter, string caption, UnitType.UnitsTypeEnum units, System.Drawing.Color color)
        {
            var item = new GenericItem
            {
                String2 = caption,
                String4 = TextSource.GetText("String_Activities"),
                String6 = "kcal",
                Color1 = color,
                Command1 = new MvxCommand<Guid>(key => _navigationService.Navigate<ReportingViewModel>())
            };

            Stats.StatsSummaryCalculatedCompletedEvent handler = (sender, e) =>
            {
                item.String1 = Converters.Distance_ToUnits_ToString(units, e.TotalDistance) + " " + Converters.Unit_ToDistanceString(units);
                item.String3 = e.TotalActivities.ToString("F0");
                item.String5 = e.TotalCalories.ToString("F0");
            };
            stats.StatsSummaryCalculatedCompleted += handler;
            stats.CalculateStatsSummary(DataContext.Instance, filter);
            stats.StatsSummaryCalculatedCompleted -= handler;

            return item;
        }

        private MainPageChartItem ChartItem(string name, System.Drawing.Color color, List<GenericItem> data)
        {
            return new MainPageChartItem
            {
                Name = name,
                Color = color,
                Data = data,
                IsPremium = IsPremium,
                GoToPremiumCommand = GoToPremiumCommand
            };
        }

        /// <summary>
        /// Stats lists the newest week first; the chart reads left to right, oldest first.
        /// </summary>
        private static List<GenericItem> ChartData(List<Tuple<int, DateTime, float>> values, string labelFormat)
        {
            return values.OrderByDescending(v => v.Item1)
                         .Select(v => new GenericItem { String1 = v.Item2.ToString(labelFormat), Double1 = v.Item3 })
                         .ToList();
        }

        #endregion
    }
}
