// Stands in for Syncfusion.SfChart.XForms.ChartColorModel, ChartColorCollection and ChartColorPalette:
// a series' palette, here the app's own colour list.
using System.Collections.Generic;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public enum ChartColorPalette
    {
        Custom
    }

    public class ChartColorCollection : List<Color>
    {
    }

    public class ChartColorModel : BindableObject
    {
        public ChartColorPalette Palette { get; set; }

        public ChartColorCollection CustomBrushes { get; set; }
    }
}
