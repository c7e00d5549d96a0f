// Stands in for Syncfusion.XForms.EffectsView.SfEffectsView and its SfEffects enum (Syncfusion.Core.XForms):
// a content view whose touch effects are kept, not shown.
using Xamarin.Forms;

namespace Syncfusion.XForms.EffectsView
{
    public enum SfEffects
    {
        Ripple
    }

    public class SfEffectsView : ContentView
    {
        public SfEffects TouchDownEffects { get; set; }

        public Color HighlightColor { get; set; }
    }
}
