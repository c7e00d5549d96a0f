// Stand-in for Syncfusion.XForms.Buttons.SelectionChangedEventArgs (not served here): the segment now selected
// in a segmented control. Own code, written from 009's callers.
using System;

namespace Syncfusion.XForms.Buttons
{
    public class SelectionChangedEventArgs : EventArgs
    {
        public int Index { get; set; }
    }
}
