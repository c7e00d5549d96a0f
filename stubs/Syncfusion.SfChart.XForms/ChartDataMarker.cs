// Stands in for Syncfusion.SfChart.XForms.ChartDataMarker and its LabelContent enum.
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public enum LabelContent
    {
        Percentage
    }

    public class ChartDataMarker : BindableObject
    {
        public LabelContent LabelContent { get; set; }
    }
}
