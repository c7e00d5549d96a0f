// Stand-in for AndroidX.ViewPager (Xamarin.AndroidX.ViewPager): a pager that keeps its adapter, current page and
// page listeners, has the adapter instantiate the page it shows and the pages beside it (as Android keeps one page
// on each side), tells the listeners when the page changes and records a fake drag.
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => null;
    }

    public class ViewPager : ViewGroup
    {
        PagerAdapter _adapter;
        int _currentItem;
        readonly List<IOnPageChangeListener> _listeners = new List<IOnPageChangeListener>();
        readonly HashSet<int> _shown = new HashSet<int>();

        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool IsFakeDragging { get; private set; }
        public float FakeDragOffset { get; private set; }

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter = value;
                _currentItem = 0;
                _shown.Clear();
                ShowCurrentItem();
            }
        }

        public int CurrentItem
        {
            get => _currentItem;
            set
            {
                // AndroidX clamps an out-of-range page into 0..Count-1, while this stub ignores
                // it.
                if (_adapter == null || value < 0 || value >= _adapter.Count || value == _currentItem)
                    return;
                _currentItem = value;
                ShowCurrentItem();
                foreach (var listener in _listeners.ToArray())
                    listener.OnPageSelected(value);
            }
        }

        public void AddOnPageChangeListener(IOnPageChangeListener listener) => _listeners.Add(listener);

        public bool BeginFakeDrag()
        {
            IsFakeDragging = true;
            FakeDragOffset = 0;
            return true;
        }

        /// <summary>
        /// AndroidX throws unless BeginFakeDrag came first, and it also scrolls the pages, while
        /// this stub only adds up the offset.
        /// </summary>
        public void FakeDragBy(float xOffset) => FakeDragOffset += xOffset;

        public void EndFakeDrag() => IsFakeDragging = false;

        void ShowCurrentItem()
        {
            // Pages are never destroyed here, while AndroidX calls DestroyItem on pages that fall
            // outside the offscreen limit.
            for (int position = _currentItem - 1; _adapter != null && position <= _currentItem + 1; position++)
                if (position >= 0 && position < _adapter.Count && _shown.Add(position))
                    _adapter.InstantiateItem(this, position);
        }

        public interface IOnPageChangeListener
        {
            void OnPageScrollStateChanged(int state);
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
        }
    }
}
