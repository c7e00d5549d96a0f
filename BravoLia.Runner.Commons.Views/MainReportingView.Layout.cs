/*
 * Builds the reporting page in code: filter chip groups and a segmented control inside an
 * expander, then a label for the chosen time span, gauges for the totals and the charts, all bound
 * by path to the view model. Helper methods build each kind of element, so every chip group, gauge
 * and chart gets the same bindings and handlers. The helpers read colours from this page's
 * Resources, so InitializeComponent assigns Resources before it calls any of them.
 */
using System;
using BravoLia.Runner.Commons.Views.Controls;
using BravoLia.Runner.Commons.Views.Resources;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.Expander;
using Xamarin.Forms;
using SelectionChangedEventArgs = Syncfusion.Buttons.XForms.SfChip.SelectionChangedEventArgs;

namespace BravoLia.Runner.Commons.Views {

    public partial class MainReportingView {

        // Named elements that ToggledvancedTools and ScrollView_Scrolled use.
        private SfExpander expanderAdvanced;
        private StackLayout stackGraphs;

        /// <summary>
        /// The page is built in code, as MainListView is: the filters (type, year, quarter, month chips from the
        /// templates of MainReportingView.xaml.g.cs, and the grouping) in the expander, the totals, then the charts,
        /// whose trial mode follows IsntPremium.
        /// </summary>
        private void InitializeComponent() {
            Resources = new CommonResources();

            var filters = new StackLayout { BackgroundColor = Color.White };
            filters.Children.Add(CreateChipGroup("ActivityTypes", "SelectedActivityType", CreateIconTemplate(),
                SfChipGroup_Types_SelectionChanged, SfChipGroup_Types_ChipClicked));
            filters.Children.Add(CreateChipGroup("Years", "SelectedYear", CreateSmallLabelTemplate(),
                SfChipGroup_Years_SelectionChanged, SfChipGroup_Years_ChipClicked));
            var quarters = CreateChipGroup("Quarters", "SelectedQuarter", CreateWideLabelTemplate(),
                SfChipGroup_Quarters_SelectionChanged, SfChipGroup_Quarters_ChipClicked);
            quarters.SetBinding(IsVisibleProperty, "QuartersExist");
            filters.Children.Add(quarters);
            var months = CreateChipGroup("Months", "SelectedMonth", CreateSecondSmallLabelTemplate(),
                SfChipGroup_Months_SelectionChanged, SfChipGroup_Months_ChipClicked);
            months.SetBinding(IsVisibleProperty, "IsSelectedYear");
            filters.Children.Add(months);

            var groupBy = new SfSegmentedControl();
            groupBy.SetBinding(SfSegmentedControl.ItemsSourceProperty, "GroupBy");
            groupBy.SetBinding(SfSegmentedControl.SelectedIndexProperty, "SelectedGroupBy");
            groupBy.SelectionChanged += SfSegmentedControl_SelectionChanged;
            filters.Children.Add(groupBy);
            expanderAdvanced = new SfExpander { Content = filters };

            var timeSelection = new Label { HorizontalTextAlignment = TextAlignment.Center, Style = FindTextStyle() };
            timeSelection.SetBinding(Label.TextProperty, "TimeSelectionText");

            var totals = new StackLayout { Margin = new Thickness(12) };
            totals.Children.Add(CreateGauge("TotalDistance", "UnitDistance"));
            totals.Children.Add(CreateGauge("TotalTime", "TotalTimeBottonText"));
            totals.Children.Add(CreateGauge("TotalActivities", "TextResource[String_TotalActivities]"));
            totals.Children.Add(CreateGauge("TotalCalories", "TextResource[String_TotalCalories]"));
            totals.Children.Add(CreateGauge("AvgDistancePerActivity", "TextResource[String_AvgDistancePerActivity]"));
            totals.Children.Add(CreateGauge("MostActiveDayOfWeek", "TextResource[String_MostActiveDayOfWeek]"));

            var pace = new ScatterControl { ChartHeight = 250 };
            BindChart(pace, "TextResource[String_ChartPaceVsDistance]", "PaceVsDistanceList", ScatterControl.ChartTitleProperty,
                ScatterControl.ChartColorProperty, ScatterControl.ChartListProperty, ScatterControl.TrialModeProperty,
                ScatterControl.TrialModeCommandProperty);
            pace.LabelXCreated += LabelCreated_Distance;
            pace.LabelYCreated += LabelCreated_Pace;

            var timeOfDay = new DonughtControl { ChartHeight = 250 };
            BindChart(timeOfDay, "TextResource[String_ChartTimeOfDay]", "TimeOfDayList", DonughtControl.ChartTitleProperty,
                DonughtControl.ChartColorProperty, DonughtControl.ChartListProperty, DonughtControl.TrialModeProperty,
                DonughtControl.TrialModeCommandProperty);

            var trail = new HorizontalLineControl { ChartHeight = 170 };
            BindChart(trail, "TextResource[String_ChartTrailDistance]", "TrailDurationChartList", HorizontalLineControl.ChartTitleProperty,
                HorizontalLineControl.ChartColorProperty, HorizontalLineControl.ChartListProperty, HorizontalLineControl.TrialModeProperty,
                HorizontalLineControl.TrialModeCommandProperty);

            stackGraphs = new StackLayout { Margin = new Thickness(12, 0, 12, 12) };
            stackGraphs.Children.Add(CreateHistogram("ActivitiesDistanceOverTimeText", "ActivitiesDistanceOverTime"));
            stackGraphs.Children.Add(CreateHistogram("TextResource[String_ChartActivities]", "ActivitiesCountChartList"));
            stackGraphs.Children.Add(CreateHistogram("TextResource[String_ChartCalories]", "CaloriesChartList"));
            stackGraphs.Children.Add(CreateHistogram("TextResource[String_ChartDuration]", "DurationChartList"));
            stackGraphs.Children.Add(trail);
            stackGraphs.Children.Add(pace);
            stackGraphs.Children.Add(timeOfDay);

            var pageStack = new StackLayout();
            pageStack.Children.Add(expanderAdvanced);
            pageStack.Children.Add(timeSelection);
            pageStack.Children.Add(totals);
            pageStack.Children.Add(stackGraphs);

            var scrollView = new ScrollView { Content = pageStack };
            scrollView.Scrolled += ScrollView_Scrolled;
            Content = scrollView;
        }

        /// <summary>
        /// Every group shares the SelectionChanging handler that sends free users to the premium offer.
        /// </summary>
        private ScrollView CreateChipGroup(string itemsPath, string selectedPath, DataTemplate template,
            EventHandler<SelectionChangedEventArgs> selectionChanged, EventHandler<EventArgs> chipClicked) {
            // The ResourceDictionary indexer throws for a missing key, so the common resources
            // must already be set on the page when the first group is built.
            var chipGroup = new SfChipGroup {
                Type = SfChipsType.Filter,
                ItemTemplate = template,
                SelectedChipBackgroundColor = (Color)Resources["ColorYellowPrinovo"],
                SelectedChipTextColor = Color.Black
            };
            chipGroup.SetBinding(SfChipGroup.ItemsSourceProperty, itemsPath);
            chipGroup.SetBinding(SfChipGroup.SelectedItemProperty, selectedPath);
            chipGroup.SelectionChanging += SfChipGroup_SelectionChanging;
            chipGroup.SelectionChanged += selectionChanged;
            chipGroup.ChipClicked += chipClicked;
            // The group sits in a horizontal ScrollView so that long chip lists, such as years or
            // months, scroll sideways. Callers therefore get the ScrollView back, and the
            // IsVisible bindings on quarters and months hide the whole strip.
            return new ScrollView { Orientation = ScrollOrientation.Horizontal, Content = chipGroup };
        }

        /// <summary>
        /// Both texts are bound one way. bottomTextPath may name a view model value such as
        /// UnitDistance or a TextResource entry, so a caption is either a unit or a fixed label.
        /// </summary>
        private static TextGaugeControl CreateGauge(string mainTextPath, string bottomTextPath) {
            var gauge = new TextGaugeControl();
            gauge.SetBinding(TextGaugeControl.MainTextProperty, mainTextPath, BindingMode.OneWay);
            gauge.SetBinding(TextGaugeControl.BottomTextProperty, bottomTextPath, BindingMode.OneWay);
            return gauge;
        }

        /// <summary>
        /// Every histogram has a height of 170 and the same bindings; only the title and data paths
        /// differ. The title path may be a view model property, such as
        /// ActivitiesDistanceOverTimeText, or a TextResource entry.
        /// </summary>
        private HorizontalHistogramControl CreateHistogram(string titlePath, string listPath) {
            var histogram = new HorizontalHistogramControl { ChartHeight = 170 };
            BindChart(histogram, titlePath, listPath, HorizontalHistogramControl.ChartTitleProperty, HorizontalHistogramControl.ChartColorProperty,
                HorizontalHistogramControl.ChartListProperty, HorizontalHistogramControl.TrialModeProperty,
                HorizontalHistogramControl.TrialModeCommandProperty);
            return histogram;
        }

        /// <summary>
        /// The chart controls share these properties by name only, so each caller passes its own.
        /// </summary>
        private void BindChart(View chart, string titlePath, string listPath, BindableProperty titleProperty, BindableProperty colorProperty,
            BindableProperty listProperty, BindableProperty trialModeProperty, BindableProperty trialModeCommandProperty) {
            chart.SetBinding(titleProperty, titlePath, BindingMode.OneWay);
            // The colour is copied once from the page resources rather than bound, so every chart
            // is orange.
            chart.SetValue(colorProperty, Resources["ColorOrangePrinovo"]);
            chart.SetBinding(listProperty, listPath, BindingMode.OneWay);
            // All charts bind trial mode to IsntPremium and the trial command to
            // OpenPremiumCommand, so those two view model members drive every chart on the page
            // together.
            chart.SetBinding(trialModeProperty, "IsntPremium", BindingMode.OneWay);
            chart.SetBinding(trialModeCommandProperty, "OpenPremiumCommand", BindingMode.OneWay);
        }
    }
}
