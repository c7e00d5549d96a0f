// Stand-in for MikePhil.Charting.Components and .Formatter: axes, legend and description keeping their settings,
// and the axis label formatter interface.
using MikePhil.Charting.Formatter;

namespace MikePhil.Charting.Components
{
    public abstract class ComponentBase : Java.Lang.Object
    {
        public bool Enabled { get; set; } = true;
    }

    public class Description : ComponentBase
    {
    }

    public class Legend : ComponentBase
    {
    }

    public abstract class AxisBase : ComponentBase
    {
        /// <summary>
        /// Kept as set and 0 by default, where MPAndroidChart starts at 6 and clamps the count to
        /// 2..25.
        /// </summary>
        public int LabelCount { get; set; }
        public IAxisValueFormatter ValueFormatter { get; set; }
        public float AxisMinimum { get; set; }
        public float AxisMaximum { get; set; }
        public bool DrawGridLines { get; private set; } = true;

        public void SetDrawGridLines(bool enabled) => DrawGridLines = enabled;
    }

    public class XAxis : AxisBase
    {
        public XAxisPosition Position { get; set; }
        public float LabelRotationAngle { get; set; }

        public enum XAxisPosition
        {
            Top,
            Bottom,
        }
    }

    public class YAxis : AxisBase
    {
        public float SpaceTop { get; set; }
        public float SpaceBottom { get; set; }
    }
}

namespace MikePhil.Charting.Formatter
{
    public interface IAxisValueFormatter
    {
        string GetFormattedValue(float value, MikePhil.Charting.Components.AxisBase axis);
    }
}

namespace MikePhil.Charting.Utils
{
    // Named only in using lines.
    internal static class UsingOnly
    {
    }
}

namespace MikePhil.Charting.Highlight
{
    // Named only in a using line.
    internal static class UsingOnly
    {
    }
}
