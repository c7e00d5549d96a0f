// Stand-in for MikePhil.Charting.Charts: chart views that keep their data, axes, legend, description, touch
// setting and extra offsets; drawing and animation do nothing.
using Android.Content;
using Android.Util;
using Android.Views;
using MikePhil.Charting.Components;
using MikePhil.Charting.Data;

namespace MikePhil.Charting.Charts
{
    public abstract class Chart : ViewGroup
    {
        protected Chart(Context context) : base(context) { }
        protected Chart(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public ChartData Data { get; set; }
        public Description Description { get; } = new Description();
        public Legend Legend { get; } = new Legend();
        public XAxis XAxis { get; } = new XAxis();
        public bool TouchEnabled { get; private set; } = true;
        public float ExtraLeftOffset { get; private set; }
        public float ExtraTopOffset { get; private set; }
        public float ExtraRightOffset { get; private set; }
        public float ExtraBottomOffset { get; private set; }

        public void SetTouchEnabled(bool enabled) => TouchEnabled = enabled;

        public void SetExtraOffsets(float left, float top, float right, float bottom)
        {
            ExtraLeftOffset = left;
            ExtraTopOffset = top;
            ExtraRightOffset = right;
            ExtraBottomOffset = bottom;
        }

        /// <summary>
        /// Empty here, where MPAndroidChart recomputes the axis ranges, legend and offsets from
        /// Data; this stub keeps no derived state to refresh.
        /// </summary>
        public void NotifyDataSetChanged() { }

        public void AnimateY(int durationMillis) { }
    }

    public abstract class BarLineChartBase : Chart
    {
        protected BarLineChartBase(Context context) : base(context) { }
        protected BarLineChartBase(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public YAxis AxisLeft { get; } = new YAxis();
        public YAxis AxisRight { get; } = new YAxis();
    }

    public class BarChart : BarLineChartBase
    {
        public BarChart(Context context) : base(context) { }
        public BarChart(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class HorizontalBarChart : BarChart
    {
        public HorizontalBarChart(Context context) : base(context) { }
        public HorizontalBarChart(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class LineChart : BarLineChartBase
    {
        public LineChart(Context context) : base(context) { }
        public LineChart(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}
