// Stands in for Syncfusion.XForms.ProgressBar.ProgressBarBase and SfLinearProgressBar
// (Syncfusion.SfProgressBar.XForms): the progress values and colours are kept, nothing is drawn.
using Xamarin.Forms;

namespace Syncfusion.XForms.ProgressBar
{
    public abstract class ProgressBarBase : View
    {
        public static readonly BindableProperty ProgressProperty =
            BindableProperty.Create("Progress", typeof(double), typeof(ProgressBarBase), 0d);

        public static readonly BindableProperty MaximumProperty =
            BindableProperty.Create("Maximum", typeof(double), typeof(ProgressBarBase), 100d);

        public double Minimum { get; set; }

        public Color ProgressColor { get; set; }

        public Color TrackColor { get; set; }
    }

    public class SfLinearProgressBar : ProgressBarBase
    {
        public double TrackHeight { get; set; }
    }
}
