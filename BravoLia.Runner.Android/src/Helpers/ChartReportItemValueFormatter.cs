/*
 * Axis label formatter that treats each axis value as an index into a list of tuples and prints
 * that entry's DateTime in the given format, using the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Graphics;

using MikePhil.Charting.Charts;
using MikePhil.Charting.Components;
using MikePhil.Charting.Data;
using MikePhil.Charting.Interfaces.Datasets;
using MikePhil.Charting.Utils;
using MikePhil.Charting.Formatter;
namespace BravoLia.Runner.Android.Helpers
{
  public class ChartReportItemValueFormatter : Java.Lang.Object, IAxisValueFormatter
  {
    private List<Tuple<int, DateTime, float>> _values;
    private string _labelFormat = "";

    public ChartReportItemValueFormatter(List<Tuple<int, DateTime, float>> values, string labelFormat)
    {
      _values = values;
      _labelFormat = labelFormat;
    }

    public string GetFormattedValue(float value, AxisBase axis)
    {
      // The value is truncated, so 2.7 selects entry 2; a null list or an index at or past the end
      // gives an empty label.
      var pos = (int)value;
      if (_values != null && _values.Count() > pos)
      {
        var d = _values[pos].Item2;
        return d.ToString(_labelFormat, System.Globalization.CultureInfo.InvariantCulture);
      }
      return "";
    }
  }
}
