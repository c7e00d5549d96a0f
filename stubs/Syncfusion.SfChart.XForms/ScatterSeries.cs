// Stands in for Syncfusion.SfChart.XForms.ScatterSeries and its ChartScatterShapeType enum.
namespace Syncfusion.SfChart.XForms
{
    public enum ChartScatterShapeType
    {
        Ellipse
    }

    public class ScatterSeries : ChartSeries
    {
        public double ScatterHeight { get; set; }

        public double ScatterWidth { get; set; }

        public ChartScatterShapeType ShapeType { get; set; }
    }
}
