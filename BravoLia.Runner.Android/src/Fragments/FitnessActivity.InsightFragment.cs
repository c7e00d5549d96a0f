/*
 * Fragment that draws four line charts (speed, cadence, heart rate, altitude) from lists held by
 * its view model. After the base class inflates the layout, it looks up the charts, subscribes to
 * the view model's PropertyChanged and raises a change for each list, so data loaded earlier is
 * drawn at once. Each later change to one list repopulates only its matching chart through
 * ChartHelper and schedules a redraw on the UI thread. OnDestroy forwards to the view model after
 * the base teardown.
 */
using Android.OS;
using Android.Runtime;
using Android.Widget;
using AndroidX.Fragment.App;
using BravoLia.Commons.Converters;
using BravoLia.Runner.Commons.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System.Linq;
using Android.Views;
using BravoLia.Runner.Android.Helpers;
using MikePhil.Charting.Charts;
using MikePhil.Charting.Data;
using MikePhil.Charting.Interfaces.Datasets;

namespace BravoLia.Runner.Android.Fragments
{
  [Register("bravolia.runner.android.fragments.FitnessActivityInsightFragment")]
  public class FitnessActivityInsightFragment : BaseFragment<FitnessActivityInsightViewModel>
  {
    private LineChart _speedChart;
    private LineChart _cadenceChart;
    private LineChart _heartChart;
    private LineChart _altitudeChart;

    protected override int FragmentId
    {
      get { return Resource.Layout.fragment_fitness_activity_insight; }
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      // The chart lookups below need the inflated view, so base.OnCreateView must run first.
      var view = base.OnCreateView(inflater, container, savedInstanceState);

      this._speedChart = view.FindViewById<LineChart>(Resource.Id.insightSpeedChart);
      this._cadenceChart = view.FindViewById<LineChart>(Resource.Id.insightCadenceChart);
      this._heartChart = view.FindViewById<LineChart>(Resource.Id.insightHeartChart);
      this._altitudeChart = view.FindViewById<LineChart>(Resource.Id.insightAltitudeChart);

      // Subscribing before the four forced notifications is what lets them reach the handler;
      // reversing the order would leave the charts empty until the lists change again.
      this.ViewModel.PropertyChanged += ViewModel_PropertyChanged;
      this.ViewModel.RaisePropertyChanged(() => this.ViewModel.SpeedChartList);
      this.ViewModel.RaisePropertyChanged(() => this.ViewModel.HeartChartList);
      this.ViewModel.RaisePropertyChanged(() => this.ViewModel.AltitudeChartList);
      this.ViewModel.RaisePropertyChanged(() => this.ViewModel.CadenceChartList);

      return view;
    }

    public override void OnDestroy()
    {
      base.OnDestroy();
      this.ViewModel.OnDestroy();
    }

    /// <summary>
    /// Each branch runs only when its list and its chart are both non-null, so a chart that was not
    /// looked up or is missing from the layout is skipped. The list is copied with ToList and
    /// passed with a fixed per-chart index. Chart data is set on the calling thread, while
    /// Invalidate is posted to the UI thread to trigger the redraw.
    /// </summary>
    private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e != null)
      {
        if (e.PropertyName == nameof(this.ViewModel.SpeedChartList) && this.ViewModel.SpeedChartList != null && this._speedChart != null)
        {
          BravoLia.Runner.Android.Helpers.ChartHelper.PopulateInsightLineChart(this.ViewModel.SpeedChartList.ToList(), this._speedChart, 0);
          this.Activity.RunOnUiThread(() =>
          {
            _speedChart.Invalidate();
          });
        }
        if (e.PropertyName == nameof(this.ViewModel.HeartChartList) && this.ViewModel.HeartChartList != null && this._heartChart != null)
        {
          BravoLia.Runner.Android.Helpers.ChartHelper.PopulateInsightLineChart(this.ViewModel.HeartChartList.ToList(), this._heartChart, 1);
          this.Activity.RunOnUiThread(() =>
          {
            _heartChart.Invalidate();
          });
        }
        if (e.PropertyName == nameof(this.ViewModel.AltitudeChartList) && this.ViewModel.AltitudeChartList != null && this._altitudeChart != null)
        {
          BravoLia.Runner.Android.Helpers.ChartHelper.PopulateInsightLineChart(this.ViewModel.AltitudeChartList.ToList(), this._altitudeChart, 2);
          this.Activity.RunOnUiThread(() =>
          {
            _altitudeChart.Invalidate();
          });
        }
        if (e.PropertyName == nameof(this.ViewModel.CadenceChartList) && this.ViewModel.CadenceChartList != null && this._cadenceChart != null)
        {
          BravoLia.Runner.Android.Helpers.ChartHelper.PopulateInsightLineChart(this.ViewModel.CadenceChartList.ToList(), this._cadenceChart, 3);
          this.Activity.RunOnUiThread(() =>
          {
            _cadenceChart.Invalidate();
          });
        }
      }
    }
  }
}
