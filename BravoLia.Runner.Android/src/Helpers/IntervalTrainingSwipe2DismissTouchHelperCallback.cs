/*
 * Swipe callback for interval training lists that runs Action1 of the swiped row's GenericItem,
 * taken from IntervalTrainingItemHolder's DataContext instead of an MvvmCross holder.
 */
using AndroidX.RecyclerView.Widget;
using BravoLia.Commons.Helpers;
using BravoLia.Runner.Commons.Services;
using BravoLia.Runner.Commons.ViewModels;
using MvvmCross.DroidX.RecyclerView;

namespace BravoLia.Runner.Android.Helpers
{
  public class IntervalTrainingSwipe2DismissTouchHelperCallback : Swipe2DismissTouchHelperCallback
  {
    public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
    {
      var item = (IntervalTrainingItemHolder)viewHolder;
      item.DataContext.ExecuteAction1();
    }
  }
}
