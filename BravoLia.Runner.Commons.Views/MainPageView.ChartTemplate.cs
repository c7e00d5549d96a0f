
/*
 * Builds the item template for the main page's charts, where each data item becomes a horizontal
 * histogram whose title, color, data and trial state come from bindings.
 */
using BravoLia.Runner.Commons.ViewModels;

using BravoLia.Runner.Commons.Views.Controls;

using BravoLia.Runner.Commons.Views.Converters;

using FFImageLoading.Transformations;




using Xamarin.Forms;

using Xamarin.Forms.Xaml;

namespace BravoLia.Runner.Commons.Views {
    /// <summary>
    /// Pantalla principal de la aplicación.
    /// </summary>
    public partial class MainPageView : ContentPage {
        /// <summary>
        /// Plantilla de cada gráfico: histograma horizontal con título, color y datos.
        /// </summary>
        private DataTemplate CreateChartTemplate() {
            // The factory runs once per item, so each item gets its own control, and the bindings
            // resolve against that item's binding context.
            return new DataTemplate(() => {
                var chart = new HorizontalHistogramControl();
                chart.SetBinding(HorizontalHistogramControl.ChartTitleProperty, "Name");
                chart.SetBinding(HorizontalHistogramControl.ChartColorProperty, "Color");
                chart.SetBinding(HorizontalHistogramControl.ChartListProperty, "Data");
                // The height is a fixed value rather than a binding, so every chart is 170 units
                // tall.
                chart.SetValue(HorizontalHistogramControl.ChartHeightProperty, 170d);
                // InvertBoolean flips the flag, so trial mode is on when IsPremium is false.
                chart.SetBinding(HorizontalHistogramControl.TrialModeProperty, "IsPremium", converter: new InvertBoolean());
                chart.SetBinding(HorizontalHistogramControl.TrialModeCommandProperty, "GoToPremiumCommand");
                return chart;
            });
        }
    }
}
