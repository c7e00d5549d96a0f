/*
 * Xamarin.Forms page whose content comes from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BravoLia.Runner.Commons.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainAboutView : ContentPage
    {
        public MainAboutView()
        {
            // Loads that XAML; named controls stay null until this runs.
            InitializeComponent();
        }
    }
}
