// Stands in for Syncfusion.SfChart.XForms.ColumnSeries: the bar spacing and the corner radius, here
// Xamarin.Forms' own CornerRadius, whose string form ("8,8,8,8") is the one the XAML uses.
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public class ColumnSeries : ChartSeries
    {
        public double Spacing { get; set; }

        public CornerRadius CornerRadius { get; set; }
    }
}
