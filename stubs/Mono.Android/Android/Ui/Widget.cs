// Stand-in for Mono.Android's Android.Widget: widgets keep their text, checked state, adapter and selection, and raise
// their events when a host acts on them (PerformClick, OnEditorAction, SetSelection, ScrollTo); a shown toast is recorded
// in Android.Host.Device.Toasts.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Ui;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        internal override void Apply(XmlAttributes attrs)
        {
            base.Apply(attrs);
            Text = ResourceFiles.Resolve(attrs?.Get("text")) ?? string.Empty;
        }

        string _text = string.Empty;

        /// <summary>A change of the text (typed or set) is reported to TextChanged.</summary>
        public string Text
        {
            get => _text;
            set
            {
                value ??= string.Empty;
                // Setting equal text raises nothing here, whereas Android's setText notifies its
                // text watchers even then.
                if (_text == value)
                    return;
                _text = value;
                TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs());
            }
        }

        public int CurrentTextColor { get; private set; } = Color.Black;
        public Text.Method.IMovementMethod MovementMethod { get; set; }

        public event EventHandler<EditorActionEventArgs> EditorAction;
        public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;

        /// <summary>
        /// The buffer type is ignored here.
        /// </summary>
        public void SetText(Java.Lang.ICharSequence text, BufferType type) => Text = text?.ToString() ?? string.Empty;
        public void SetTextColor(Color color) => CurrentTextColor = color;

        /// <summary>The keyboard's action key (Next, Done) pressed in this view.</summary>
        public void OnEditorAction(ImeAction actionCode) => EditorAction?.Invoke(this, new EditorActionEventArgs(true, actionCode, null));

        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2,
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e)
            {
                Handled = handled;
                ActionId = actionId;
                Event = e;
            }

            public bool Handled { get; set; }
            public ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { Focusable = FocusableInTouchMode = true; }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = FocusableInTouchMode = true; }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public abstract class CompoundButton : Button
    {
        bool _checked;

        protected CompoundButton(Context context) : base(context) { }
        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal override void Apply(XmlAttributes attrs)
        {
            base.Apply(attrs);
            _checked = attrs?.Get("checked") == "true";
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value)
                    return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        /// <summary>A click toggles the button, then reaches the click listeners; the button takes the tap itself.</summary>
        public override bool PerformClick()
        {
            Checked = !Checked;
            base.PerformClick();
            // This returns true even when there is no click handler, whereas Android returns what
            // View.PerformClick returned.
            return true;
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public Graphics.Drawables.Drawable Drawable { get; private set; }

        public void SetImageDrawable(Graphics.Drawables.Drawable drawable) => Drawable = drawable;
    }

    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        internal override void Apply(XmlAttributes attrs)
        {
            base.Apply(attrs);
            if (attrs?.Get("orientation") is string orientation)
                Orientation = Enum.Parse<Orientation>(orientation, true);
        }

        public Orientation Orientation { get; set; }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int ScrollX { get; private set; }
        public int ScrollY { get; private set; }

        /// <summary>Scrolls the content (as a user's swipe would) and reports it to OnScrollChanged.</summary>
        public void ScrollTo(int x, int y)
        {
            int oldX = ScrollX, oldY = ScrollY;
            ScrollX = x;
            ScrollY = y;
            // There is no clamping to the content's size here, whereas Android's ScrollView keeps
            // the scroll position within its child.
            if (x != oldX || y != oldY)
                OnScrollChanged(x, y, oldX, oldY);
        }
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public interface IAdapter : IJavaObject
    {
        int Count { get; }
    }

    public interface ISpinnerAdapter : IAdapter
    {
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        // The selection last reported to ItemSelected.
        int _reported = -1;

        public int SelectedItemPosition { get; private set; } = -1;

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        /// <summary>A new adapter's first item is selected, and reported once the view is laid out, as on Android.</summary>
        internal void AdapterChanged(IAdapter adapter)
        {
            SelectedItemPosition = adapter?.Count > 0 ? 0 : -1;
            _reported = -1;
            RequestLayout();
        }

        /// <summary>Selects the item at this position; a new selection is reported to ItemSelected.</summary>
        public void SetSelection(int position)
        {
            if (position == SelectedItemPosition)
                return;
            SelectedItemPosition = position;
            // The selection is reported at once, and the position is not checked against the
            // adapter. Android reports a new selection after the next layout.
            Report();
        }

        /// <summary>The adapter's items changed: the selection keeps its position among them (the first item when there was none), reported once laid out if it moved.</summary>
        internal void DataChanged(int count)
        {
            SelectedItemPosition = count == 0 ? -1 : Math.Clamp(SelectedItemPosition, 0, count - 1);
            RequestLayout();
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            if (SelectedItemPosition >= 0 && SelectedItemPosition != _reported)
                Report();
        }

        void Report()
        {
            _reported = SelectedItemPosition;
            // Here the view is null and the id equals the position. Android passes the selected
            // item's view and the adapter's id for that item.
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, null, _reported, _reported));
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Spinner : AdapterView
    {
        ISpinnerAdapter _adapter;

        public Spinner(Context context) : base(context) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public ISpinnerAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter = value;
                AdapterChanged(value);
            }
        }

        /// <summary>
        /// The adapter's data set changed (as a list adapter notifies it), handed on as the adapter that now holds the
        /// items, so that a reader on another thread sees one whole list.
        /// </summary>
        protected void ChangeItems(ISpinnerAdapter adapter)
        {
            _adapter = adapter;
            DataChanged(adapter.Count);
        }
    }

    public class ArrayAdapter<T> : Java.Lang.Object, ISpinnerAdapter
    {
        readonly IList<T> _objects;

        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
        {
            ItemResource = textViewResourceId;
            _objects = objects;
        }

        public int ItemResource { get; }
        public int DropDownViewResource { get; private set; }
        public int Count => _objects.Count;

        public T GetItem(int position) => _objects[position];
        public void SetDropDownViewResource(int resource) => DropDownViewResource = resource;
    }

    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { }

        /// <summary>
        /// Year, month and day start at 0 here, whereas Android's DatePicker starts at the current
        /// date.
        /// </summary>
        public int Year { get; private set; }
        /// <summary>0 for January, as on Android.</summary>
        public int Month { get; private set; }
        public int DayOfMonth { get; private set; }

        public void UpdateDate(int year, int month, int dayOfMonth)
        {
            Year = year;
            Month = month;
            DayOfMonth = dayOfMonth;
        }
    }

    public class TimePicker : FrameLayout
    {
        public TimePicker(Context context) : base(context) { }

        /// <summary>
        /// Hour and minute start at 0 here, whereas Android's TimePicker starts at the current
        /// time.
        /// </summary>
        public int Hour { get; set; }
        public int Minute { get; set; }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public class Toast : Java.Lang.Object
    {
        Toast(string text, ToastLength duration)
        {
            Text = text;
            Duration = duration;
        }

        public string Text { get; }
        public ToastLength Duration { get; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text, duration);

        /// <summary>Shows the toast: its text is recorded in Android.Host.Device.Toasts.</summary>
        public void Show()
        {
            lock (Host.Device.Toasts) Host.Device.Toasts.Add(Text);
        }
    }
}
