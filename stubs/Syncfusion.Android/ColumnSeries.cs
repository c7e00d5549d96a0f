// Stand-in for Com.Syncfusion.Charts.ColumnSeries (Syncfusion SfChart for Xamarin.Android): a column series that
// keeps its items, binding paths and animation setting; nothing is drawn.
using System.Collections;

namespace Com.Syncfusion.Charts
{
    public class ColumnSeries
    {
        public string XBindingPath { get; set; }
        public string YBindingPath { get; set; }
        public IEnumerable ItemsSource { get; set; }
        public bool EnableAnimation { get; set; }
    }
}
