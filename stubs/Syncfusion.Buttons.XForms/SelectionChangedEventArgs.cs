// Stand-in for Syncfusion.XForms.Buttons.SelectionChangedEventArgs (not served here): a segmented control's
// selection changed; the handler reads the selection from its binding, not from here. Own code, written from
// 009's callers.
using System;

namespace Syncfusion.XForms.Buttons
{
    public class SelectionChangedEventArgs : EventArgs
    {
    }
}
