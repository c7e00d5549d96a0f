// Stand-in for Syncfusion.XForms.Buttons.SfSegmentItem (not served here): one segment of a segmented control,
// with its caption; the view model keeps its own id for the segment in BindingContext. Own code, written from
// the callers.
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class SfSegmentItem : BindableObject
    {
        public string Text { get; set; }
    }
}
