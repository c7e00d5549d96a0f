/*
 * ItemTouchHelper callback that lets RecyclerView rows be swiped left. It draws a translucent red
 * background and a delete icon under the moving row, and runs the bound GenericItem's Action1 when
 * the swipe completes. The background and icon are static, so all instances share them, and they
 * are built on the first draw.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using BravoLia.Runner.Commons.ViewModels;
using MvvmCross.DroidX.RecyclerView;
using System;

namespace BravoLia.Runner.Android.Helpers
{
  public class Swipe2DismissTouchHelperCallback : ItemTouchHelper.SimpleCallback
  {
    private static bool _initialized;
    private static Drawable _background;
    private static Bitmap _deleteIcon;
    private const int IMAGE_SIZE = 20; // dp
    private const int BORDER = 30;     // dp

    private void init(Context context)
    {
      int px = _dpToPx(context, IMAGE_SIZE);

      _background = new ColorDrawable(Color.Red);
      _background.SetAlpha(175);
      _deleteIcon = BitmapFactory.DecodeResource(context.Resources, Resource.Mipmap.ic_delete);
      _deleteIcon = Bitmap.CreateScaledBitmap(_deleteIcon, px, px, false);
      _initialized = true;
    }

    public Swipe2DismissTouchHelperCallback(IntPtr javaReference, JniHandleOwnership transfer)
      : base(javaReference, transfer)
    { }

    // Required default constructor
    public Swipe2DismissTouchHelperCallback()
      : base(0, ItemTouchHelper.Left)
    { }

    /// <summary>
    /// Dragging is off both here and through the 0 drag directions passed to the base constructor;
    /// only left swipes are enabled.
    /// </summary>
    public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
    {
      return false;
    }

    public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
    {
      var item = (GenericItem)((MvxRecyclerViewHolder)viewHolder).DataContext;
      item.ExecuteAction1();
    }

    public override void OnChildDraw(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive)
    {
      int offsetSize = _dpToPx(recyclerView.Context, IMAGE_SIZE);
      int borderSize = _dpToPx(recyclerView.Context, BORDER);

      View itemView = viewHolder.ItemView;
      // A position of -1 means the holder is no longer bound to an adapter item, so nothing is
      // drawn and the base draw is skipped too.
      if (viewHolder.AdapterPosition == -1)
      {
        return;
      }

      if (!_initialized)
      {
        init(recyclerView.Context);
      }

      _background.SetBounds(itemView.Right + (int)dX, itemView.Top, itemView.Right, itemView.Bottom);
      _background.Draw(c);

      int left;
      // dX is negative while swiping left. With a scale factor of 2, the icon is 40px and the
      // border 60px: at dX = -100 the icon follows the edge at Right - 40, and past dX = -160 it
      // stays at Right - 100.
      if (dX > -(offsetSize + (borderSize * 2)))
      {
        left = itemView.Right + (int)dX + borderSize;
      }
      else
      {
        left = itemView.Right - (offsetSize + borderSize);
      }
      int top = itemView.Top + (itemView.Bottom - itemView.Top - _deleteIcon.Height) / 2;

      c.DrawBitmap(_deleteIcon, left, top, null);

      base.OnChildDraw(c, recyclerView, viewHolder, dX, dY, actionState, isCurrentlyActive);
    }

    private int _dpToPx(Context context, int dp)
    {
      DisplayMetrics displayMetrics = context.Resources.DisplayMetrics;
      // Scales by the horizontal dpi over the default density of 160, so 20dp at 320 dpi gives
      // 40px.
      return (int)Math.Round(dp * (displayMetrics.Xdpi / (float)DisplayMetrics.DensityDefault));
    }
  }
}
