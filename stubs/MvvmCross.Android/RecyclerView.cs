// Stand-in for MvvmCross.DroidX.RecyclerView (not served here): the recycler view that layouts name and its view
// holder with the item it shows. Own code, written from the callers (003's IntervalTrainingEditActivity,
// ShareActivityIspirationalImage, Setup and Swipe2DismissTouchHelperCallback).
using Android.Content;
using Android.Util;
using Android.Views;

namespace MvvmCross.DroidX.RecyclerView
{
    public class MvxRecyclerView : AndroidX.RecyclerView.Widget.RecyclerView
    {
        public MvxRecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class MvxRecyclerViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
    {
        public MvxRecyclerViewHolder(View itemView) : base(itemView)
        {
        }

        /// <summary>The item the row shows.</summary>
        public object DataContext { get; set; }
    }
}
