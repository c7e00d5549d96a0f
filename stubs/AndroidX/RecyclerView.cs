// Stand-in for AndroidX.RecyclerView (Xamarin.AndroidX.RecyclerView): a recycler view that keeps its adapter and
// layout manager and, when the adapter is set or reports a change, creates and binds one holder per item and
// holds their views; the swipe helper keeps its callback.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        Adapter _adapter;
        LayoutManager _layout;
        readonly List<View> _itemViews = new List<View>();

        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public Adapter GetAdapter() => _adapter;
        public LayoutManager GetLayoutManager() => _layout;

        public virtual void SetAdapter(Adapter adapter)
        {
            if (_adapter != null)
                _adapter.Owner = null;
            _adapter = adapter;
            if (adapter != null)
                adapter.Owner = this;
            BindItems();
        }

        public void SetLayoutManager(LayoutManager layout) => _layout = layout;

        internal void BindItems()
        {
            foreach (var view in _itemViews)
                RemoveView(view);
            _itemViews.Clear();
            for (int position = 0; _adapter != null && position < _adapter.ItemCount; position++)
            {
                var holder = _adapter.OnCreateViewHolder(this, _adapter.GetItemViewType(position));
                holder.AdapterPosition = position;
                _adapter.OnBindViewHolder(holder, position);
                _itemViews.Add(holder.ItemView);
                AddView(holder.ItemView);
            }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) { ItemView = itemView; }

            public View ItemView { get; }
            public int AdapterPosition { get; internal set; } = -1;
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal RecyclerView Owner;

            public abstract int ItemCount { get; }
            public virtual int GetItemViewType(int position) => 0;
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public void NotifyDataSetChanged() => Owner?.BindItems();
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context) : this(context, Vertical, false) { }

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            Orientation = orientation;
            ReverseLayout = reverseLayout;
        }

        public int Orientation { get; }
        public bool ReverseLayout { get; }
    }

    public class ItemTouchHelper : Java.Lang.Object
    {
        public const int Left = 4;

        readonly Callback _callback;
        RecyclerView _recyclerView;

        public ItemTouchHelper(Callback callback) { _callback = callback; }

        public void AttachToRecyclerView(RecyclerView recyclerView) => _recyclerView = recyclerView;

        public abstract class Callback : Java.Lang.Object
        {
            protected Callback() { }
            protected Callback(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);
            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);
            public virtual void OnChildDraw(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive) { }
        }

        public abstract class SimpleCallback : Callback
        {
            protected SimpleCallback(int dragDirs, int swipeDirs) { SwipeDirs = swipeDirs; }
            protected SimpleCallback(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public int SwipeDirs { get; }
        }
    }
}
