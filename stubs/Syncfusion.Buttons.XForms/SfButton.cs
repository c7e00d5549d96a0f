// Stand-in for Syncfusion.XForms.Buttons.SfButton (not served here): a button whose face is any view and
// whose command is bound. Own code, written from 009's callers.
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class SfButton : ContentView
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create("Command", typeof(ICommand), typeof(SfButton), null);
    }
}
