// Stand-in for MikePhil.Charting.Data and .Interfaces.Datasets: entries, data sets that keep their entries, colours
// and drawing settings, and chart data that keeps its data sets.
using System.Collections.Generic;
using System.Linq;
using MikePhil.Charting.Interfaces.Datasets;

namespace MikePhil.Charting.Interfaces.Datasets
{
    public interface IDataSet
    {
    }

    public interface IBarDataSet : IDataSet
    {
    }

    public interface ILineDataSet : IDataSet
    {
    }
}

namespace MikePhil.Charting.Data
{
    public class Entry : Java.Lang.Object
    {
        public Entry(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; }
        public float Y { get; }
    }

    public class BarEntry : Entry
    {
        public BarEntry(float x, float y) : base(x, y) { }

        public BarEntry(float x, float[] vals) : base(x, vals.Sum()) { YVals = vals; }

        public float[] YVals { get; }
    }

    public abstract class DataSet<T> : Java.Lang.Object, IDataSet where T : Entry
    {
        protected DataSet(IList<T> values, string label)
        {
            Values = values;
            Label = label;
        }

        public IList<T> Values { get; set; }
        public string Label { get; }
        /// <summary>
        /// Starts empty, so Color reads 0 until it is set, where MPAndroidChart gives each new data
        /// set one default colour.
        /// </summary>
        public IList<Java.Lang.Integer> Colors { get; private set; } = new List<Java.Lang.Integer>();
        public bool DrawValues { get; private set; } = true;

        public int Color
        {
            get => Colors.Count == 0 ? 0 : Colors[0].IntValue();
            set => Colors = new List<Java.Lang.Integer> { Java.Lang.Integer.ValueOf(value) };
        }

        public void SetColors(int[] colors) => Colors = colors.Select(Java.Lang.Integer.ValueOf).ToList();

        public void SetDrawValues(bool enabled) => DrawValues = enabled;
    }

    public class BarDataSet : DataSet<BarEntry>, IBarDataSet
    {
        public BarDataSet(IList<BarEntry> yVals, string label) : base(yVals, label) { }
    }

    public class LineDataSet : DataSet<Entry>, ILineDataSet
    {
        Mode _mode;

        public LineDataSet(IList<Entry> yVals, string label) : base(yVals, label) { }

        /// <summary>
        /// Kept as set, where MPAndroidChart clamps the intensity to 0.05..1.
        /// </summary>
        public float CubicIntensity { get; set; }
        public float LineWidth { get; set; }
        public bool DrawCircles { get; private set; } = true;

        public Mode GetMode() => _mode;
        public void SetMode(Mode mode) => _mode = mode;
        public void SetDrawCircles(bool enabled) => DrawCircles = enabled;

        public enum Mode
        {
            Linear,
            CubicBezier,
        }
    }

    public abstract class ChartData : Java.Lang.Object
    {
        readonly List<IDataSet> _dataSets;

        protected ChartData(IEnumerable<IDataSet> dataSets) { _dataSets = dataSets.ToList(); }

        public int DataSetCount => _dataSets.Count;

        public IDataSet GetDataSetByIndex(int index) => _dataSets[index];

        // The data sets are read when the chart draws; nothing is cached that would need recalculating.
        public void NotifyDataChanged() { }
    }

    public class BarData : ChartData
    {
        public BarData(IList<IBarDataSet> dataSets) : base(dataSets) { }

        /// <summary>
        /// 0 until it is set, where MPAndroidChart's BarData defaults to 0.85.
        /// </summary>
        public float BarWidth { get; set; }
    }

    public class LineData : ChartData
    {
        public LineData(IList<ILineDataSet> dataSets) : base(dataSets) { }
    }
}
