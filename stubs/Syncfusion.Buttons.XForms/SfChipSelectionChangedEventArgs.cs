// Stand-in for Syncfusion.Buttons.XForms.SfChip.SelectionChangedEventArgs (not served here): a chip selection
// was applied. Own code, written from 009's callers.
using System;

namespace Syncfusion.Buttons.XForms.SfChip
{
    public class SelectionChangedEventArgs : EventArgs
    {
    }
}
