/*
 * RecyclerView view holder for an interval training row. It keeps the row's title, description and
 * horizontal bar chart views and reports clicks with the bound GenericItem.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using BravoLia.Commons.Helpers;
using BravoLia.Runner.Commons.ViewModels;
using MikePhil.Charting.Charts;
using MikePhil.Charting.Data;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using System;

namespace BravoLia.Runner.Android.Helpers
{
  public class IntervalTrainingItemHolder : RecyclerView.ViewHolder
  {
    public TextView Title { get; private set; }
    public TextView Description { get; private set; }
    public HorizontalBarChart Chart { get; set; }
    public GenericItem DataContext { get; set; }

    public IntervalTrainingItemHolder(View itemView, Action<GenericItem> listener) : base(itemView)
    {
      Title = itemView.FindViewById<TextView>(Resource.Id.trainingListItemTitle);
      Description = itemView.FindViewById<TextView>(Resource.Id.trainingListItemDescription);
      Chart = itemView.FindViewById<HorizontalBarChart>(Resource.Id.trainingListItemChart);
      // DataContext is read when the click happens, not when the handler is attached, so it must
      // be set on bind; the listener is captured once for the holder's life.
      itemView.Click += (sender, e) => listener(DataContext);
    }
  }
}
