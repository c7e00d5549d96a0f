// Stand-in for Syncfusion.Buttons.XForms.SfChip.SelectionChangingEventArgs (not served here): lets a handler
// cancel a chip selection before it is applied. Own code, written from 009's callers.
using System;

namespace Syncfusion.Buttons.XForms.SfChip
{
    public class SelectionChangingEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }
}
