// Stands in for Syncfusion.XForms.ProgressBar.ProgressBarBase and SfLinearProgressBar
// (Syncfusion.SfProgressBar.XForms): the progress values and colours are kept, nothing is drawn.
using Xamarin.Forms;

namespace Syncfusion.XForms.ProgressBar
{
    public abstract class ProgressBarBase : View
    {
        public static readonly BindableProperty ProgressProperty =
            BindableProperty.Create(nameof(Progress), typeof(double), typeof(ProgressBarBase), 0d);

        public static readonly BindableProperty MaximumProperty =
            BindableProperty.Create(nameof(Maximum), typeof(double), typeof(ProgressBarBase), 100d);

        public double Progress
        {
            get => (double)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public double Minimum { get; set; }

        public Color ProgressColor { get; set; }

        public Color TrackColor { get; set; }
    }

    public class SfLinearProgressBar : ProgressBarBase
    {
        public double TrackHeight { get; set; }
    }
}
