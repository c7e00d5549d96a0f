// Stands in for Syncfusion.SfChart.XForms.ChartAxis, CategoryAxis, NumericalAxis, ChartAxisLabelStyle and
// ChartAxisLabelEventArgs: the label style and rotation, and the LabelCreated event through which a page
// formats a label's text.
using System;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public abstract class ChartAxis : BindableObject
    {
        public double LabelRotationAngle { get; set; }

        public ChartAxisLabelStyle LabelStyle { get; set; }

        public event EventHandler<ChartAxisLabelEventArgs> LabelCreated;
    }

    public class CategoryAxis : ChartAxis
    {
    }

    public class NumericalAxis : ChartAxis
    {
        public double? Minimum { get; set; }
    }

    public class ChartAxisLabelStyle : BindableObject
    {
        public double FontSize { get; set; }

        public string FontFamily { get; set; }

        public Color TextColor { get; set; }
    }

    public class ChartAxisLabelEventArgs : EventArgs
    {
        public string LabelContent { get; set; }
    }
}
