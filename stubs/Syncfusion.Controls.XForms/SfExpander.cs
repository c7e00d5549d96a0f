// Stands in for Syncfusion.XForms.Expander.SfExpander (Syncfusion.Expander.XForms): a content view that
// keeps whether it is expanded.
using Xamarin.Forms;

namespace Syncfusion.XForms.Expander
{
    public class SfExpander : ContentView
    {
        public bool IsExpanded { get; set; }
    }
}
