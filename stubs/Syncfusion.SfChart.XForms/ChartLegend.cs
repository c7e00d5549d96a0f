// Stands in for Syncfusion.SfChart.XForms.ChartLegend and its LegendPlacement enum.
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public enum LegendPlacement
    {
        Left
    }

    public class ChartLegend : BindableObject
    {
        public LegendPlacement DockPosition { get; set; }
    }
}
