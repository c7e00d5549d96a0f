/*
 * Defines a shared Xamarin.Forms resource dictionary whose entries are compiled from its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BravoLia.Runner.Commons.Views.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommonResources : ResourceDictionary
    {
        public CommonResources()
        {
            // Loads the XAML-defined entries; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
