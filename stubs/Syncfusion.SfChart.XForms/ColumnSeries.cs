// Stands in for Syncfusion.SfChart.XForms.ColumnSeries and ChartCornerRadius (with the string form the
// XAML uses: one to four numbers, "8" or "8,8,8,8").
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public class ColumnSeries : ChartSeries
    {
        public double Spacing { get; set; }

        public ChartCornerRadius CornerRadius { get; set; }
    }

    [TypeConverter(typeof(ChartCornerRadiusTypeConverter))]
    public class ChartCornerRadius
    {
        public ChartCornerRadius(double topLeft, double topRight, double bottomLeft, double bottomRight)
        {
            TopLeft = topLeft;
            TopRight = topRight;
            BottomLeft = bottomLeft;
            BottomRight = bottomRight;
        }

        public double TopLeft { get; }

        public double TopRight { get; }

        public double BottomLeft { get; }

        public double BottomRight { get; }
    }

    public class ChartCornerRadiusTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var radii = value.Split(',').Select(part => double.Parse(part, CultureInfo.InvariantCulture)).ToArray();
            switch (radii.Length)
            {
                case 1:
                    return new ChartCornerRadius(radii[0], radii[0], radii[0], radii[0]);
                case 4:
                    return new ChartCornerRadius(radii[0], radii[1], radii[2], radii[3]);
                default:
                    throw new FormatException($"Cannot convert \"{value}\" into a ChartCornerRadius.");
            }
        }
    }
}
