/*
 * Code-behind for a reporting page that routes chip-group, segmented-control, scroll and
 * chart-axis events to the ReportingViewModel held in BindingContext. Most handlers cast
 * BindingContext and run one view-model command. Any chip group wired to the selection-changing
 * handler is gated by premium status, and its change is cancelled for other users. Scrolling
 * passes the offset to the chart controls in stackGraphs so they can animate. Every handler that
 * casts assumes BindingContext is a ReportingViewModel, because the direct cast throws an
 * InvalidCastException for any other type.
 */
using Syncfusion.Buttons.XForms.SfChip;
using Syncfusion.SfChart.XForms;
using Syncfusion.XForms.Expander;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BravoLia.Runner.Commons.ViewModels;
using SelectionChangedEventArgs = Syncfusion.Buttons.XForms.SfChip.SelectionChangedEventArgs;

namespace BravoLia.Runner.Commons.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainReportingView : ContentPage
    {
        public MainReportingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs before a chip selection is applied: for a non-premium user it runs the premium
        /// command and sets e.Cancel, so the chip selection stays as it was.
        /// </summary>
        private void SfChipGroup_SelectionChanging(object sender, SelectionChangingEventArgs e)
        {
            var viewModel = (ReportingViewModel)BindingContext;
            if (!viewModel.IsPremium)
            {
                viewModel.OpenPremiumCommand.Execute();
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Runs the types command after the selection has changed, so the view model sees the new
        /// chip state.
        /// </summary>
        private void SfChipGroup_Types_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var viewModel = (ReportingViewModel)BindingContext;
            viewModel.TypesSelectionChanged.Execute();

        }

        private void SfChipGroup_Years_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var viewModel = (ReportingViewModel)BindingContext;
            viewModel.YearsSelectionChanged.Execute();
        }

        private void SfChipGroup_Quarters_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var viewModel = (ReportingViewModel)BindingContext;
            viewModel.QuartersSelectionChanged.Execute();
        }

        private void SfChipGroup_Months_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var viewModel = (ReportingViewModel)BindingContext;
            viewModel.MonthsSelectionChanged.Execute();
        }

        /// <summary>
        /// Click events run the separate *SelectionClicked commands, which are distinct from the
        /// *SelectionChanged commands above.
        /// </summary>
        private void SfChipGroup_Types_ChipClicked(object sender, EventArgs e)
        {
            var viewModel = (ReportingViewModel)BindingContext;
            viewModel.TypesSelectionClicked.Execute();
        }

        private void SfChipGroup_Months_ChipClicked(object sender, EventArgs e)
        {
            var viewModel = (ReportingViewModel)BindingContext;
            viewModel.MonthsSelectionClicked.Execute();
        }

        private void SfChipGroup_Quarters_ChipClicked(object sender, EventArgs e)
        {
            var viewModel = (ReportingViewModel)BindingContext;
            viewModel.QuartersSelectionClicked.Execute();
        }

        private void SfChipGroup_Years_ChipClicked(object sender, EventArgs e)
        {
            var viewModel = (ReportingViewModel)BindingContext;
            viewModel.YearsSelectionClicked.Execute();
        }

        /// <summary>
        /// Each call flips expanderAdvanced between expanded and collapsed, whatever its current
        /// state.
        /// </summary>
        public void ToggledvancedTools()
        {
            var viewModel = (ReportingViewModel)BindingContext;
            expanderAdvanced.IsExpanded = !expanderAdvanced.IsExpanded;
        }

        /// <summary>
        /// On every scroll event, each child of stackGraphs that is a histogram, line or scatter
        /// control receives the current vertical offset and decides whether to animate; any other
        /// child is skipped.
        /// </summary>
        private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            foreach (var graph in stackGraphs.Children)
            {
                if (graph is Controls.HorizontalHistogramControl)
                {
                    (graph as Controls.HorizontalHistogramControl).AnimateIfVisible(e.ScrollY);
                }

                if (graph is Controls.HorizontalLineControl)
                {
                    (graph as Controls.HorizontalLineControl).AnimateIfVisible(e.ScrollY);
                }

                if (graph is Controls.ScatterControl)
                {
                    (graph as Controls.ScatterControl).AnimateIfVisible(e.ScrollY);
                }
            }
        }

        private void SfSegmentedControl_SelectionChanged(object sender, Syncfusion.XForms.Buttons.SelectionChangedEventArgs e)
        {
            var viewModel = (ReportingViewModel)BindingContext;
            viewModel.GroupBySelectionChanged.Execute();
        }

        private void LabelCreated_Pace(object sender, ChartAxisLabelEventArgs e)
        {
            var viewModel = (ReportingViewModel)BindingContext;
            e.LabelContent = viewModel.FormatPace(Convert.ToDouble(e.LabelContent));
        }

        /// <summary>
        /// Same as the pace handler, using FormatDistance for the distance axis.
        /// </summary>
        private void LabelCreated_Distance(object sender, ChartAxisLabelEventArgs e)
        {
            var viewModel = (ReportingViewModel)BindingContext;
            e.LabelContent = viewModel.FormatDistance(Convert.ToDouble(e.LabelContent));
        }
    }
}
