// Stands in for Syncfusion.SfChart.XForms.DoughnutSeries.
namespace Syncfusion.SfChart.XForms
{
    public class DoughnutSeries : ChartSeries
    {
    }
}
