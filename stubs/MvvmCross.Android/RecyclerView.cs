// Stand-in for MvvmCross.DroidX.RecyclerView (not served here): the recycler view that layouts name, which shows a
// bound ItemsSource as rows of its MvxItemTemplate bound to their items, and its view holder with the item it
// shows. Own code, written from the callers (003's IntervalTrainingEditActivity, ShareActivityIspirationalImage,
// Setup and Swipe2DismissTouchHelperCallback, and the layouts).
using System.Collections;
using System.Windows.Input;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.Views;

namespace MvvmCross.DroidX.RecyclerView
{
    public class MvxRecyclerView : AndroidX.RecyclerView.Widget.RecyclerView, IMvxItemTemplated
    {
        private readonly MvxItemsSource _items;

        public MvxRecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _items = new MvxItemsSource(() => SetAdapter(new MvxRecyclerAdapter(this)));
        }

        public int ItemTemplateId { get; set; }

        public ICommand ItemClick { get; set; }

        public IEnumerable ItemsSource
        {
            get => _items.Items;
            set => _items.Items = value;
        }

        /// <summary>One row a bound item, in a holder that carries the item.</summary>
        private sealed class MvxRecyclerAdapter : Adapter
        {
            private readonly MvxRecyclerView _owner;
            private readonly System.Collections.Generic.List<object> _list;

            public MvxRecyclerAdapter(MvxRecyclerView owner)
            {
                _owner = owner;
                _list = owner._items.List;
            }

            public override int ItemCount => _list.Count;

            public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) => new MvxRecyclerViewHolder(new FrameLayout(parent.Context));

            public override void OnBindViewHolder(ViewHolder holder, int position)
            {
                var row = (MvxRecyclerViewHolder)holder;
                row.DataContext = _list[position];
                var frame = (FrameLayout)row.ItemView;
                frame.RemoveAllViews();
                frame.AddView(MvxItemsSource.Row(_owner.Context, _owner.ItemTemplateId, row.DataContext, () => _owner.ItemClick));
            }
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
