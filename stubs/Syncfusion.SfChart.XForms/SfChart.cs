// Stands in for Syncfusion.SfChart.XForms.SfChart: holds its series, axes and legend and hands its
// BindingContext down to the series, so a series' ItemsSource binding resolves as in the real chart.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public class SfChart : View
    {
        public SfChart()
        {
            Series = new ObservableCollection<ChartSeries>();
            Series.CollectionChanged += Series_CollectionChanged;
        }

        public ObservableCollection<ChartSeries> Series { get; }

        public ChartAxis PrimaryAxis { get; set; }

        public ChartAxis SecondaryAxis { get; set; }

        public ChartLegend Legend { get; set; }

        public Thickness ChartPadding { get; set; }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var series in Series)
                SetInheritedBindingContext(series, BindingContext);
        }

        private void Series_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null)
                return;
            foreach (ChartSeries series in e.NewItems)
                SetInheritedBindingContext(series, BindingContext);
        }
    }
}
