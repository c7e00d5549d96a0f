using Android.Views;
using AndroidX.RecyclerView.Widget;
using BravoLia.Commons.Models;
using BravoLia.Runner.Commons.ViewModels;
using BravoLia.Runner.Commons.ViewModels.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace BravoLia.Runner.Android.Helpers
{
  /// <summary>
  /// Rows of the interval-training list: name, description and the segment chart of each workout.
  /// It reads the given list directly, so the owner calls NotifyDataSetChanged after a change.
  /// </summary>
  public class IntervalTrainingItemAdapter : RecyclerView.Adapter
  {
    private readonly List<GenericItem> _items;

    /// <summary>
    /// Raised with the row's item when a row is tapped.
    /// </summary>
    public event Action<GenericItem> ItemClick;

    public IntervalTrainingItemAdapter(List<GenericItem> items)
    {
      _items = items;
    }

    public override int ItemCount => _items.Count;

    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
      var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.interval_training_item, parent, false);
      return new IntervalTrainingItemHolder(itemView, item => ItemClick?.Invoke(item));
    }

    public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
    {
      var row = (IntervalTrainingItemHolder)holder;
      var item = _items[position];
      row.DataContext = item;
      row.Title.Text = item.String1;
      row.Description.Text = item.String2;
      ChartHelper.PopulateIntervalTrainingChart(new ObservableCollection<WorkoutSegmentViewModel>(((Workout)item.ObjectModel).Segments.Select(s => new WorkoutSegmentViewModel(s))), row.Chart);
    }
  }
}
