/*
 * Fragment that draws the activity's splits as one bar chart fed from SplitsChartList. It creates
 * a view model if none was supplied, inflates the layout, finds the chart, subscribes to
 * PropertyChanged and raises a change for the list so that existing data is drawn right away. Each
 * later change repopulates the chart through ChartHelper and posts Invalidate to the UI thread.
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
using MikePhil.Charting.Utils;

namespace BravoLia.Runner.Android.Fragments
{
  [Register("bravolia.runner.android.fragments.FitnessActivitySplitsFragment")]
  public class FitnessActivitySplitsFragment : BaseFragment<FitnessActivitySplitsViewModel>
  {
    private BarChart _splitChart;

    protected override int FragmentId
    {
      get { return Resource.Layout.fragment_fitness_activity_splits; }
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      if (this.ViewModel == null)
      {
        this.ViewModel = new FitnessActivitySplitsViewModel();
      }

      var  view = base.OnCreateView(inflater, container, savedInstanceState);

      this._splitChart = view.FindViewById<BarChart>(Resource.Id.insightSplitsChart);

      this.ViewModel.PropertyChanged += ViewModel_PropertyChanged;
      this.ViewModel.RaisePropertyChanged(() => this.ViewModel.SplitsChartList);

      if (this.ViewModel == null)
      {
        this.ViewModel = new FitnessActivitySplitsViewModel();
      }
      return view;
    }

    public override void OnDestroy()
    {
      base.OnDestroy();
      this.ViewModel.OnDestroy();
    }

    private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Only changes to SplitsChartList with a non-null list are handled. _splitChart is assigned
      // in OnCreateView before the first notification is raised, so it is set when this runs from
      // there.
      if (e != null && e.PropertyName == nameof(this.ViewModel.SplitsChartList) && this.ViewModel.SplitsChartList != null)
      {
        BravoLia.Runner.Android.Helpers.ChartHelper.PopulateInsightBarChart(this.ViewModel.SplitsChartList.ToList(), this._splitChart, 1);
        this.Activity.RunOnUiThread(() =>
        {
          _splitChart.Invalidate();
        });
      }
    }
  }
}
