// Stand-in for AndroidX.RecyclerView (Xamarin.AndroidX.RecyclerView): a recycler view that keeps its adapter and
// layout manager and, when the adapter is set or reports a change, creates and binds one holder per item and
// holds their views; the swipe helper keeps its callback and hands it the row a user swipes (Swipe, a host's hook).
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
        readonly List<ViewHolder> _holders = new List<ViewHolder>();
        internal ItemTouchHelper.Callback SwipeCallback;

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

        /// <summary>
        /// The layout manager is only stored here, unlike AndroidX, where setting it triggers a new
        /// layout.
        /// </summary>
        public void SetLayoutManager(LayoutManager layout) => _layout = layout;

        /// <summary>
        /// AndroidX creates and binds holders only for the visible rows and reuses them, while this
        /// stub rebuilds a holder for every item each time.
        /// </summary>
        internal void BindItems()
        {
            foreach (var held in _holders)
                RemoveView(held.ItemView);
            _holders.Clear();
            for (int position = 0; _adapter != null && position < _adapter.ItemCount; position++)
            {
                var holder = _adapter.OnCreateViewHolder(this, _adapter.GetItemViewType(position));
                holder.AdapterPosition = position;
                _adapter.OnBindViewHolder(holder, position);
                _holders.Add(holder);
                AddView(holder.ItemView);
            }
        }

        /// <summary>The user swipes the row at the position away: the attached swipe helper's callback gets its holder.</summary>
        public void Swipe(int position) => SwipeCallback?.OnSwiped(_holders[position], ItemTouchHelper.Left);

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

            /// <summary>
            /// This rebinds at once, whereas AndroidX only requests a new layout.
            /// </summary>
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

        /// <summary>
        /// AndroidX accepts null here to detach the helper, while this stub throws a
        /// NullReferenceException.
        /// </summary>
        public void AttachToRecyclerView(RecyclerView recyclerView) => (_recyclerView = recyclerView).SwipeCallback = _callback;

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
            /// <summary>
            /// The drag directions are dropped, so only the swipe directions are kept.
            /// </summary>
            protected SimpleCallback(int dragDirs, int swipeDirs) { SwipeDirs = swipeDirs; }
            protected SimpleCallback(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public int SwipeDirs { get; }
        }
    }
}
