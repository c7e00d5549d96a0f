/*
 * Code-behind for a XAML view whose markup is compiled ahead of time; the constructor only loads
 * it.
 */
using Xamarin.Forms.Xaml;

using BravoLia.Runner.Commons.Views.Resources;
using BravoLia.Runner.Commons.Views.Converters;

namespace BravoLia.Runner.Commons.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PremiumView
    {
        public PremiumView()
        {
            // Builds the elements declared in the XAML, so named ones stay null until this runs.
            InitializeComponent();
        }
    }
}
