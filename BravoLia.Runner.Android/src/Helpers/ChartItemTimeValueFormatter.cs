/*
 * Turns a chart axis value, taken as a count of seconds, into an h:mm:ss label.
 */
using System;
using Android.Content;
using MikePhil.Charting.Components;
using MikePhil.Charting.Formatter;

namespace BravoLia.Runner.Android.Helpers
{
    public class ChartItemTimeValueFormatter : Java.Lang.Object, IAxisValueFormatter
    {
        public ChartItemTimeValueFormatter()
        {
        }

        #region IAxisValueFormatter
        public string GetFormattedValue(float value, AxisBase axis)
        {
            // The cast truncates, so 3725.9 becomes 3725 and shows as "1:02:05"; 90000 shows as
            // "1:00:00" because the whole days are dropped.
            var intValue = (int)value;
            var timeSpan = new TimeSpan(0, 0, intValue);
            return timeSpan.ToString("h\\:mm\\:ss");
        }
        #endregion
    }
}
