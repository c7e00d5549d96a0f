/*
 * Static helpers turn view-model data into chart views from the MikePhil.Charting library, plus
 * one Syncfusion column series. Each chart method first sets the chart's description, legend, axes
 * and touch handling, then converts its source list into entries. The line, insight bar and report
 * bar methods replace the values of the chart's first existing data set when there is one, or else
 * build a single new styled data set. Colors come from GetColorByActivity, which resolves the
 * current top activity through the MvvmCross IoC container, so those methods need a registered
 * activity when called. ChartGenericItemValueFormatter prints axis values either as formatted
 * numbers or as labels looked up by position in a GenericItem list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Android.Content;
using Android.OS;
using BravoLia.Runner.Android.Helpers;
using BravoLia.Runner.Commons.ViewModels;
using BravoLia.Runner.Commons.ViewModels.Utilities;
using MikePhil.Charting.Charts;
using MikePhil.Charting.Components;
using MikePhil.Charting.Data;
using MikePhil.Charting.Formatter;
using MikePhil.Charting.Highlight;
using MikePhil.Charting.Interfaces.Datasets;
using MvvmCross;
using MvvmCross.Platforms.Android;
using Xamarin.Forms.Platform.Android;
using static Android.Views.View;
using static Android.Widget.AdapterView;

namespace BravoLia.Runner.Android.Helpers
{
    public static class ChartHelper
    {
        /// <summary>
        /// Draws the segments as one horizontal stacked bar with all decorations and touch turned
        /// off; when the source is empty only the styling runs and the chart's Data is left as it
        /// was.
        /// </summary>
        public static void PopulateIntervalTrainingChart(ObservableCollection<WorkoutSegmentViewModel> source, HorizontalBarChart _chartIntervalTraining)
        {
            _chartIntervalTraining.Description.Enabled = false;
            _chartIntervalTraining.Legend.Enabled = false;
            _chartIntervalTraining.XAxis.Enabled = false;
            _chartIntervalTraining.AxisRight.Enabled = false;
            _chartIntervalTraining.AxisLeft.Enabled = false;
            _chartIntervalTraining.AxisLeft.SetDrawGridLines(false);
            _chartIntervalTraining.SetTouchEnabled(false);

            // populate
            var listLap = source;
            int totalCount = listLap.Count;
            if (totalCount > 0)
            {
                // y and colors are parallel arrays indexed by segment, so stack piece i is drawn
                // in colors[i]; segments with NormalizedTotal 0.3 and 0.7 give y = {0.3, 0.7}, two
                // pieces of those lengths.
                float[] y = new float[totalCount];
                int[] colors = new int[totalCount];
                for (int i = 0; i < totalCount; i++)
                {
                    y[i] = listLap[i].NormalizedTotal;
                    colors[i] = listLap[i].ColorType.ToArgb();
                }

                var pieEntries = new List<BarEntry>();
                // One BarEntry at x = 0 built from the whole float array yields a single stacked
                // bar rather than one bar per segment.
                pieEntries.Add(new BarEntry(0, y));
                BarDataSet dataset = new BarDataSet(pieEntries, "");
                dataset.SetColors(colors);
                dataset.SetDrawValues(false);

                List<IBarDataSet> dataSets = new List<IBarDataSet>();
                dataSets.Add(dataset);
                BarData chartData = new BarData(dataSets);

                // A width of 1 lets the only bar fill its whole x slot.
                chartData.BarWidth = 1f;

                _chartIntervalTraining.Data = chartData;
            }
        }


        /// <summary>
        /// Chart Speed, Pace, Cadence, Elevation
        /// </summary>
        public static void PopulateInsightLineChart(List<Tuple<int, float>> data, LineChart _chart, int colorInput)
        {
            // min becomes the left axis minimum further down, so the line is not stretched to
            // zero; an empty list leaves it at 0.
            float min = 0;
            if (data.Count() > 0)
            {
                min = data.Min(r => r.Item2);
            }
            else
            {
                min = 0;
            }

            var color = GetColorByActivity(colorInput);

            _chart.Description.Enabled = false;
            _chart.Legend.Enabled = false;
            _chart.XAxis.Enabled = true;
            // The label count is capped at 12, so 5 points give 5 labels and 30 points give 12.
            _chart.XAxis.LabelCount = data.Count() > 12 ? 12 : data.Count();
            _chart.XAxis.Position = XAxis.XAxisPosition.Bottom;
            // The x values are the Item1 ints of the tuples, and this formatter turns them into
            // the axis labels.
            _chart.XAxis.ValueFormatter = new ChartItemTimeValueFormatter();
            _chart.XAxis.LabelRotationAngle = 45f;
            _chart.XAxis.AxisMinimum = 0f;

            _chart.AxisLeft.Enabled = true;
            _chart.AxisLeft.SetDrawGridLines(true);
            _chart.AxisLeft.LabelCount = 5;
            _chart.AxisLeft.AxisMinimum = 0f;
            // This assignment replaces the 0 set just above, so for values 4.2, 5.0 and 6.1 the
            // axis starts at 4.2.
            _chart.AxisLeft.AxisMinimum = min;
            _chart.AxisLeft.SpaceTop = 5;
            _chart.AxisLeft.SpaceBottom = 10;

            _chart.AxisRight.Enabled = false;
            _chart.AxisRight.SetDrawGridLines(false);
            _chart.SetTouchEnabled(false);

            // Only the bottom offset grows, by 10; the left, top and right offsets stay 0.
            _chart.SetExtraOffsets(0, 0, 0, 10);

            var entries = new List<Entry>();
            foreach (var bar in data)
            {
                entries.Add(new Entry(bar.Item1, bar.Item2));
            }

            // With no entries nothing is assigned, so a line already on the chart stays visible.
            if (entries.Count() > 0)
            {
                // The casts assume Data holds a LineDataSet at index 0; on this path the existing
                // set keeps its style and color and only its values change. Both notify calls
                // follow so that the data recomputes its bounds and the chart lays out again.
                if (_chart.Data != null && ((LineData)_chart.Data).DataSetCount > 0)
                {
                    ((LineDataSet)((LineData)_chart.Data).GetDataSetByIndex(0)).Values = entries;
                    ((LineData)_chart.Data).NotifyDataChanged();
                    _chart.NotifyDataSetChanged();
                }
                else
                {
                    var set1 = new LineDataSet(entries, "");
                    // Draws a smoothed cubic Bezier curve with intensity 0.2, without value labels
                    // or point circles.
                    set1.SetMode(LineDataSet.Mode.CubicBezier);
                    set1.CubicIntensity = 0.2f;
                    set1.LineWidth = 4f;

                    set1.Color = color;

                    set1.SetDrawValues(false);
                    set1.SetDrawCircles(false);

                    var dataSets = new List<ILineDataSet>();
                    dataSets.Add(set1);
                    LineData chartData = new LineData(dataSets);

                    _chart.Data = chartData;
                }
            }
        }

        /// <summary>
        /// Bars get consecutive x positions, with the height taken from Double1 as a float; the x
        /// labels come from String1 of the item at the same position, through the formatter.
        /// </summary>
        public static void PopulateInsightBarChart(List<GenericItem> source, BarChart _chart, int colorInput)
        {
            var color = GetColorByActivity(colorInput);

            _chart.Description.Enabled = false;
            _chart.Legend.Enabled = false;
            _chart.XAxis.Enabled = true;
            _chart.XAxis.LabelCount = source.Count() > 12 ? 12 : source.Count();
            _chart.XAxis.Position = XAxis.XAxisPosition.Bottom;
            _chart.XAxis.ValueFormatter = new ChartGenericItemValueFormatter(source, false);
            _chart.XAxis.LabelRotationAngle = 45f;

            _chart.AxisLeft.Enabled = true;
            _chart.AxisLeft.SetDrawGridLines(false);
            _chart.AxisLeft.LabelCount = 5;
            _chart.AxisLeft.AxisMinimum = 0f;

            _chart.AxisRight.Enabled = false;
            _chart.AxisRight.SetDrawGridLines(false);
            _chart.AxisRight.LabelCount = 5;
            _chart.AxisRight.AxisMinimum = 0f;

            // This block runs after the settings above, so the left axis ends up disabled, and the
            // right axis is disabled too.
            _chart.AxisLeft.Enabled = false;
            _chart.AxisLeft.SetDrawGridLines(false);
            _chart.AxisLeft.AxisMinimum = 0f;

            _chart.SetTouchEnabled(false);

            // index gives x = 0, 1, 2, and so on, which matches the formatter's positional lookup;
            // the third item gets x = 2 and the label source[2].String1.
            int index = 0;
            var entries = new List<BarEntry>();
            foreach (var bar in source)
            {
                entries.Add(new BarEntry(index, (float)bar.Double1));
                index++;
            }

            // This reuse path swaps only the values, so the color from colorInput is applied only
            // when a new data set is built.
            if (_chart.Data != null && ((BarData)_chart.Data).DataSetCount > 0)
            {
                var dataSet = (BarDataSet)((BarData)_chart.Data).GetDataSetByIndex(0);
                dataSet.Values = entries;
                ((BarData)_chart.Data).NotifyDataChanged();
                _chart.NotifyDataSetChanged();
            }
            else
            {
                var dataSetBar = new BarDataSet(entries, "");

                dataSetBar.Color = color;
                dataSetBar.SetDrawValues(false);

                List<IBarDataSet> dataSets = new List<IBarDataSet>();
                dataSets.Add(dataSetBar);
                BarData chartData = new BarData(dataSets);

                chartData.BarWidth = 0.6f;
                _chart.Data = chartData;
            }

            // The 3000 ms vertical animation runs on every call, on both the reuse and the
            // new-data path.
            _chart.AnimateY(3000);


        }

        /// <summary>
        /// Each tuple gives its x from Item1 rather than from its position, and its bar height from
        /// Item3; ChartReportItemValueFormatter labels the x axis using format.
        /// </summary>
        public static void PopulateReportBarChart(List<Tuple<int, DateTime, float>> source, BarChart _chart, string format, int colorInput)
        {
            var color = GetColorByActivity(colorInput);

            _chart.Description.Enabled = false;
            _chart.Legend.Enabled = false;
            _chart.XAxis.Enabled = true;
            // Up to 24 x labels are allowed here, twice the cap of the other charts.
            _chart.XAxis.LabelCount = source.Count() > 24 ? 24 : source.Count();
            _chart.XAxis.Position = XAxis.XAxisPosition.Bottom;
            _chart.XAxis.ValueFormatter = new ChartReportItemValueFormatter(source, format);
            _chart.XAxis.LabelRotationAngle = 45f;

            _chart.AxisLeft.Enabled = true;
            _chart.AxisLeft.SetDrawGridLines(true);
            // With returnValue true the formatter never reads its list, so null is accepted and
            // values print through "{0}".
            _chart.AxisLeft.ValueFormatter = new ChartGenericItemValueFormatter(null, true);
            // The left label count follows the item count up to 5, so 3 items give 3 labels.
            _chart.AxisLeft.LabelCount = source.Count() > 5 ? 5 : source.Count();
            _chart.AxisLeft.AxisMinimum = 0f;

            _chart.AxisRight.Enabled = false;
            _chart.AxisRight.SetDrawGridLines(false);
            _chart.AxisRight.AxisMinimum = 0f;

            _chart.SetTouchEnabled(false);

            _chart.SetExtraOffsets(0, 0, 0, 10);


            int index = 0;
            var entries = new List<BarEntry>();
            foreach (var item in source)
            {
                entries.Add(new BarEntry(item.Item1, item.Item3));
                index++;
            }

            if (_chart.Data != null && ((BarData)_chart.Data).DataSetCount > 0)
            {
                var dataSet = (BarDataSet)((BarData)_chart.Data).GetDataSetByIndex(0);
                dataSet.Values = entries;
                ((BarData)_chart.Data).NotifyDataChanged();
                _chart.NotifyDataSetChanged();
            }
            else
            {
                var dataSetBar = new BarDataSet(entries, "");

                dataSetBar.Color = color;
                dataSetBar.SetDrawValues(false);

                List<IBarDataSet> dataSets = new List<IBarDataSet>();
                dataSets.Add(dataSetBar);


                BarData chartData = new BarData(dataSets);
                // Each bar takes 0.9 of an x unit, which leaves a gap between bars whose Item1
                // values are one apart.
                chartData.BarWidth = 0.9f;


                _chart.Data = chartData;
            }
        }

        /// <summary>
        /// Works like the insight bar chart, but the left axis stays visible with grid lines and
        /// its values carry the unit text.
        /// </summary>
        public static void PopulateHomeReportBarChart(List<GenericItem> source, BarChart _chart, int colorInput, string format)
        {
            var color = GetColorByActivity(colorInput);

            _chart.Description.Enabled = false;
            _chart.Legend.Enabled = false;
            _chart.XAxis.Enabled = true;
            _chart.XAxis.LabelCount = source.Count() > 12 ? 12 : source.Count();
            _chart.XAxis.Position = XAxis.XAxisPosition.Bottom;
            _chart.XAxis.ValueFormatter = new ChartGenericItemValueFormatter(source, false );
            _chart.XAxis.LabelRotationAngle = 45f;

            _chart.AxisLeft.Enabled = true;
            _chart.AxisLeft.SetDrawGridLines(true);
            _chart.AxisLeft.LabelCount = 5;
            // The values are printed as "{0} " + format, so 12.5 with format "km" shows as "12.5
            // km"; the source list is not read in this mode.
            _chart.AxisLeft.ValueFormatter = new ChartGenericItemValueFormatter(source, true, "{0} " + format);
            _chart.AxisLeft.AxisMinimum = 0f;


            _chart.AxisRight.Enabled = false;
            _chart.AxisRight.SetDrawGridLines(false);
            _chart.AxisRight.AxisMinimum = 0f;

            _chart.SetTouchEnabled(false);

            _chart.SetExtraOffsets(0, 0, 0, 10);

            int index = 0;
            var entries = new List<BarEntry>();
            foreach (var bar in source)
            {
                entries.Add(new BarEntry(index, (float)bar.Double1));
                index++;
            }

            if (_chart.Data != null && ((BarData)_chart.Data).DataSetCount > 0)
            {
                var dataSet = (BarDataSet)((BarData)_chart.Data).GetDataSetByIndex(0);
                dataSet.Values = entries;
                ((BarData)_chart.Data).NotifyDataChanged();
                _chart.NotifyDataSetChanged();
            }
            else
            {

                // The new data set takes the color from colorInput and hides the value labels
                // above the bars.
                var dataSetBar = new BarDataSet(entries, "");

                dataSetBar.Color = color;
                dataSetBar.SetDrawValues(false);

                List<IBarDataSet> dataSets = new List<IBarDataSet>();
                dataSets.Add(dataSetBar);
                BarData chartData = new BarData(dataSets);

                chartData.BarWidth = 0.9f;
                _chart.Data = chartData;
            }


            _chart.AnimateY(3000);
        }

        /// <summary>
        /// The binding paths name GenericItem properties as strings, so renaming String1 or Double1
        /// breaks the binding without any compile error; the caller adds the returned series to a
        /// chart.
        /// </summary>
        public static Com.Syncfusion.Charts.ColumnSeries PopulateHomeReportBarChartSyncfusion(List<GenericItem> source, int colorInput, string format)
        {
            var color = GetColorByActivity(colorInput);

            var barSeries = new Com.Syncfusion.Charts.ColumnSeries();
            barSeries.XBindingPath = "String1";
            barSeries.YBindingPath = "Double1";
            barSeries.ItemsSource = source;
            barSeries.EnableAnimation = true;

            return barSeries;
        } 

        public static int GetColorByActivity(int i)
        {
            // Needs a current top activity registered with MvvmCross; the colors are read through
            // its application context.
            Context context = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity.ApplicationContext;
            var resources = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity.Resources;
            // isM is true from SDK 23 onward, where Context.GetColor exists; older devices go
            // through ContextCompat.GetColor.
            var isM = (int)Build.VERSION.SdkInt > 22;

            // Cycles through four colors by remainder: i = 6 gives 6 % 4 = 2. A negative i gives a
            // negative remainder in C#, so -1 falls to default and gets the same color as case 3.
            switch (i % 4)
            {
                case 0:
                    if (!isM)
                    {
                        return AndroidX.Core.Content.ContextCompat.GetColor(context, 2131034170);
                    }
                    else
                    {
                        return context.GetColor(2131034170);
                    }
                case 1:
                    if (!isM)
                    {
                        return AndroidX.Core.Content.ContextCompat.GetColor(context, 2131034167);
                    }
                    else
                    {
                        return context.GetColor(2131034167);
                    }
                case 2:
                    if (!isM)
                    {
                        return AndroidX.Core.Content.ContextCompat.GetColor(context, 2131034166);
                    }
                    else
                    {
                        return context.GetColor(2131034166);
                    }
                case 3:
                    if (!isM)
                    {
                        return AndroidX.Core.Content.ContextCompat.GetColor(context, 2131034172);
                    }
                    else
                    {
                        return context.GetColor(2131034172);
                    }
                default:
                    if (!isM)
                    {
                        return AndroidX.Core.Content.ContextCompat.GetColor(context, 2131034172);
                    }
                    else
                    {
                        return context.GetColor(2131034172);
                    }
            }
        }

    }

    /// <summary>
    /// Formats axis values for the charts, either as numbers or as labels taken from a list.
    /// </summary>
    public class ChartGenericItemValueFormatter : Java.Lang.Object, IAxisValueFormatter
    {
        private List<GenericItem> _values;
        private string _formatString;
        private bool _returnValue;

        /// <summary>
        /// returnValue picks the mode: true prints the axis value itself through formatString, and
        /// false treats the value as a position in values.
        /// </summary>
        public ChartGenericItemValueFormatter(List<GenericItem> values, bool returnValue = false, string formatString = "{0}")
        {
            _values = values;
            _formatString = formatString;
            _returnValue = returnValue;
        }



        public string GetFormattedValue(float value, AxisBase axis)
        {
            if (_returnValue)
            {
                // The float goes through string.Format with the current culture, so the decimal
                // separator follows the device locale.
                return string.Format(_formatString, value);
            }
            else
            {
                // The cast truncates, so an axis value of 2.7 reads item 2. Positions at or past
                // the list's end, or a null list, give "N/A".
                int index = (int)value;
                if (_values != null && _values.Count() > index)
                {
                    return string.Format(_formatString, this._values[index].String1);
                }
                else
                {
                    return "N/A";
                }
            }
        }
    }

}
