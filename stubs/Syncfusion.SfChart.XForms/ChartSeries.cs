// Stands in for Syncfusion.SfChart.XForms.ChartSeries: the data source, binding paths, colour and animation
// switch of a series.
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public abstract class ChartSeries : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(object), typeof(ChartSeries), null);

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string XBindingPath { get; set; }

        public string YBindingPath { get; set; }

        public bool EnableAnimation { get; set; }

        public Color Color { get; set; }

        public ChartColorModel ColorModel { get; set; }

        public ChartDataMarker DataMarker { get; set; }

        /// <summary>
        /// Replays the series animation; there is nothing drawn to animate here.
        /// </summary>
        public void Animate()
        {
        }
    }
}
