/*
 * Declares the delegate signature for handlers of scroll events that carry
 * ObservableScrollViewEventArgs.
 */
using Android.Content;
using Android.Util;
using Android.Widget;

namespace BravoLia.Runner.Android.Controls
{
    public delegate void ObservableScrollViewEventHandler(object sender, ObservableScrollViewEventArgs args);
}
