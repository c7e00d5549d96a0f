// Stands in for Syncfusion.SfChart.XForms.LineSeries.
namespace Syncfusion.SfChart.XForms
{
    public class LineSeries : ChartSeries
    {
    }
}
