// Stands in for Syncfusion.SfPullToRefresh.XForms.SfPullToRefresh (Syncfusion.SfPullToRefresh.XForms): shows
// its pullable content and keeps the refreshing state and command bound to it.
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.SfPullToRefresh.XForms
{
    /// <summary>
    /// Shows PullableContent as Content; unlike the real control, nothing detects a pull, so
    /// RefreshCommand never runs.
    /// </summary>
    public enum TransitionType
    {
        Push
    }

    public class SfPullToRefresh : ContentView
    {
        public static readonly BindableProperty IsRefreshingProperty =
            BindableProperty.Create("IsRefreshing", typeof(bool), typeof(SfPullToRefresh), false, BindingMode.TwoWay);

        public static readonly BindableProperty RefreshCommandProperty =
            BindableProperty.Create("RefreshCommand", typeof(ICommand), typeof(SfPullToRefresh), null);

        public View PullableContent
        {
            get => Content;
            set => Content = value;
        }

        public Color ProgressStrokeColor { get; set; }

        public double ProgressStrokeWidth { get; set; }

        public double RefreshContentHeight { get; set; }

        public double RefreshContentWidth { get; set; }

        public TransitionType TransitionMode { get; set; }
    }
}
