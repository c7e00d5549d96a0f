// Stand-in for Mono.Android's Android.Views (+ .Animations, .InputMethods): views keep the values set on them, hold a
// parent/children tree searched by id, and raise their events when a host acts on them (PerformClick, PerformLongClick,
// DispatchTouchEvent, RequestFocus).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Ui;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public class View : Java.Lang.Object
    {
        IOnClickListener _onClick;
        IOnLongClickListener _onLongClick;
        IOnTouchListener _onTouch;

        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { Apply(attrs as XmlAttributes); }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        /// <summary>Takes the layout attributes a view of this class reads (android:id, visibility, tag, ...).</summary>
        internal virtual void Apply(XmlAttributes attrs)
        {
            if (attrs?.Get("id") is string id)
                Id = ResourceFiles.IdOf("Id", id.Substring(id.IndexOf('/') + 1));
            if (attrs?.Get("visibility") is string visibility)
                Visibility = Enum.Parse<ViewStates>(visibility, true);
            if (attrs?.Get("tag") is string tag)
                Tag = new Java.Lang.String(ResourceFiles.Resolve(tag));
            if (attrs?.Get("enabled") is string enabled)
                Enabled = bool.Parse(enabled);
        }

        public Context Context { get; }
        public int Id { get; set; } = -1;
        public ViewGroup Parent { get; internal set; }
        public ViewStates Visibility { get; set; }
        public virtual bool Enabled { get; set; } = true;
        public Java.Lang.Object Tag { get; set; }
        public bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public bool IsFocused { get; private set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public Animations.Animation Animation { get; private set; }
        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public int Width => Right - Left;
        public int Height => Bottom - Top;
        /// <summary>
        /// Here any view whose Context is an Activity gets its window's token, whether attached or
        /// not. Android gives null until the view is attached to a window.
        /// </summary>
        public IBinder WindowToken => (Context as App.Activity)?.Window.Token;

        public event EventHandler Click;
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public static View Inflate(Context context, int resource, ViewGroup root) => LayoutInflater.From(context).Inflate(resource, root);

        /// <summary>Places the view (a host's layout pass): sets its size.</summary>
        public void Layout(int l, int t, int r, int b)
        {
            Left = l;
            Top = t;
            Right = r;
            Bottom = b;
        }

        /// <summary>
        /// Here an id of -1 matches any view that was never given an id, while Android's
        /// FindViewById returns null for that id.
        /// </summary>
        public View FindViewById(int id) => Find(v => v.Id == id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        internal virtual View Find(Func<View, bool> match) => match(this) ? this : null;
        internal View FindFocus() => Find(v => v.IsFocused);

        public void SetOnClickListener(IOnClickListener l) => _onClick = l;
        public void SetOnLongClickListener(IOnLongClickListener l) => _onLongClick = l;
        public void SetOnTouchListener(IOnTouchListener l) => _onTouch = l;

        /// <summary>
        /// Here both the Click event and a listener set through SetOnClickListener run. In
        /// Mono.Android they share the view's single click listener, so whichever is set later
        /// replaces the other.
        /// </summary>
        public virtual bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            _onClick?.OnClick(this);
            return Click != null || _onClick != null;
        }

        public bool PerformLongClick() => _onLongClick?.OnLongClick(this) ?? false;

        /// <summary>
        /// Only the touch listener is called here. Android then falls back to OnTouchEvent, where a
        /// finished tap performs a click, and a ViewGroup passes the event on to its children.
        /// </summary>
        public bool DispatchTouchEvent(MotionEvent e) => _onTouch?.OnTouch(this, e) ?? false;

        /// <summary>Takes the focus from the view holding it in the same tree (both raise FocusChange).</summary>
        public bool RequestFocus()
        {
            // Visibility is not checked here, whereas on Android an invisible or gone view does
            // not take focus.
            if (!Focusable)
                return false;
            if (IsFocused)
                return true;
            var root = this;
            while (root.Parent != null)
                root = root.Parent;
            root.FindFocus()?.ClearFocus();
            IsFocused = true;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            return true;
        }

        public void ClearFocus()
        {
            if (!IsFocused)
                return;
            IsFocused = false;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(false));
        }

        public void StartAnimation(Animations.Animation animation) => Animation = animation;

        /// <summary>No message loop here: runs the action after the delay on a pool thread.</summary>
        public bool PostDelayed(Action action, long delayMillis)
        {
            // An exception thrown by the action stays inside the discarded continuation task,
            // whereas on Android it would end the app.
            Task.Delay(TimeSpan.FromMilliseconds(delayMillis)).ContinueWith(_ => action());
            return true;
        }

        public virtual void Draw(Graphics.Canvas canvas) { }
        public void Invalidate() { }

        [ThreadStatic] static List<View> _layoutRequests;

        /// <summary>
        /// Android lays a view out on the frame after the UI work that asked for it. No UI thread here: a request made
        /// within UiWork on this thread is laid out once that work is done, any other at once.
        /// </summary>
        public void RequestLayout()
        {
            if (_layoutRequests == null)
                OnLayout(true, Left, Top, Right, Bottom);
            else if (!_layoutRequests.Contains(this))
                _layoutRequests.Add(this);
        }

        /// <summary>One turn of the UI thread (inflating a layout, a binding's update): the layouts it asks for follow it.</summary>
        public static void UiWork(Action work)
        {
            if (_layoutRequests != null)
            {
                work();
                return;
            }
            _layoutRequests = new List<View>();
            try
            {
                work();
            }
            finally
            {
                var requested = _layoutRequests;
                _layoutRequests = null;
                foreach (var view in requested)
                    view.OnLayout(true, view.Left, view.Top, view.Right, view.Bottom);
            }
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }

        protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt) { }

        public interface IOnClickListener : IJavaObject
        {
            void OnClick(View v);
        }

        public interface IOnLongClickListener : IJavaObject
        {
            bool OnLongClick(View v);
        }

        public interface IOnTouchListener : IJavaObject
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; }
        }
    }

    public class ViewGroup : View
    {
        // Replaced, not changed in place: a binding may rebuild a list's rows on another thread while the tree is read.
        View[] _children = new View[0];

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public int ChildCount => _children.Length;
        public View GetChildAt(int index) => _children[index];

        public virtual void AddView(View child)
        {
            // A child that already has a parent is moved here, whereas Android throws
            // IllegalStateException for it.
            child.Parent?.RemoveView(child);
            // The default here is match_parent in both directions, whereas ViewGroup's default on
            // Android is wrap_content in both directions.
            child.LayoutParameters ??= new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            lock (this)
                _children = _children.Append(child).ToArray();
            child.Parent = this;
        }

        public virtual void RemoveView(View view)
        {
            lock (this)
            {
                if (!_children.Contains(view))
                    return;
                _children = _children.Where(c => c != view).ToArray();
            }
            view.Parent = null;
        }

        public void RemoveAllViews()
        {
            foreach (var child in _children)
                RemoveView(child);
        }

        internal override View Find(Func<View, bool> match) =>
            base.Find(match) ?? _children.Select(c => c.Find(match)).FirstOrDefault(v => v != null);

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }
    }

    [Flags]
    public enum SoftInput
    {
        StateHidden = 2,
        AdjustPan = 32,
    }

    public class Window : Java.Lang.Object
    {
        sealed class WindowToken : Java.Lang.Object, IBinder
        {
        }

        internal Window() { }

        internal IBinder Token { get; } = new WindowToken();
        public SoftInput SoftInputMode { get; private set; }

        public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;
    }

    public class LayoutInflater : Java.Lang.Object
    {
        LayoutInflater(Context context) { Context = context; }

        public Context Context { get; }

        /// <summary>Asked first for each view of a layout; a null answer leaves the view to the inflater.</summary>
        public IFactory2 Factory2 { get; set; }

        /// <summary>
        /// Each call makes a new inflater, so a Factory2 set on one inflater is not seen by the
        /// next From call. Android returns the context's shared inflater.
        /// </summary>
        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        /// <summary>Builds the views of res/layout/&lt;name&gt;.xml; with a root, they are added to it and the root is returned.</summary>
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            View view = null;
            View.UiWork(() => view = LayoutBuilder.Inflate(this, ResourceFiles.Load("layout", resource), root, attachToRoot));
            return view;
        }

        /// <summary>The view of a layout element's name (prefix + name), made with its attributes.</summary>
        public View CreateView(string name, string prefix, IAttributeSet attrs) => LayoutBuilder.CreateView(Context, prefix + name, attrs);

        public interface IFactory2 : IJavaObject
        {
            View OnCreateView(View parent, string name, Context context, IAttributeSet attrs);
        }
    }

    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
        string Title { get; }
    }

    public interface IMenu : IJavaObject
    {
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem FindItem(int id);
        int Size();
        IMenuItem GetItem(int index);
    }

    /// <summary>A plain menu, as a host hands one to OnCreateOptionsMenu (Android's own is internal).</summary>
    public class MenuBuilder : Java.Lang.Object, IMenu
    {
        sealed class Item : Java.Lang.Object, IMenuItem
        {
            public int ItemId { get; set; }
            public string Title { get; set; }
        }

        readonly List<IMenuItem> _items = new List<IMenuItem>();

        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new Item { ItemId = itemId, Title = title };
            _items.Add(item);
            return item;
        }

        public IMenuItem FindItem(int id) => _items.FirstOrDefault(i => i.ItemId == id);
        public int Size() => _items.Count;
        public IMenuItem GetItem(int index) => _items[index];
    }

    public class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Context context) { }

        /// <summary>Adds the items of res/menu/&lt;name&gt;.xml (id and title) to the menu.</summary>
        public void Inflate(int menuRes, IMenu menu)
        {
            // Here nested items are flattened into this one menu and only id and title are read.
            // Android builds a submenu for an item that holds a menu.
            foreach (var item in ResourceFiles.Load("menu", menuRes).Descendants("item"))
            {
                var attrs = new XmlAttributes(item);
                var id = attrs.Get("id");
                menu.Add(0, id == null ? -1 : ResourceFiles.IdOf("Id", id.Substring(id.IndexOf('/') + 1)), 0, ResourceFiles.Resolve(attrs.Get("title")));
            }
        }
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        MotionEvent(MotionEventActions action) { Action = action; }

        public MotionEventActions Action { get; }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) =>
            new MotionEvent(action);
    }

    public enum Keycode
    {
        Back = 4,
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }
}

namespace Android.Views.Animations
{
    public abstract class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }
        public bool FillAfter { get; set; }
    }

    public class AlphaAnimation : Animation
    {
        public AlphaAnimation(float fromAlpha, float toAlpha)
        {
            FromAlpha = fromAlpha;
            ToAlpha = toAlpha;
        }

        public float FromAlpha { get; }
        public float ToAlpha { get; }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction
    {
        Next = 5,
        Done = 6,
    }

    [Flags]
    public enum HideSoftInputFlags
    {
        NotAlways = 2,
    }

    [Flags]
    public enum ShowFlags
    {
        Implicit = 1,
    }

    /// <summary>Keeps which view the soft keyboard is shown for.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        View _served;

        internal InputMethodManager() { }

        public bool IsActive(View view) => _served == view;

        public bool ShowSoftInput(View view, ShowFlags flags)
        {
            _served = view;
            return true;
        }

        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            if (_served == null || _served.WindowToken != windowToken)
                return false;
            _served = null;
            return true;
        }
    }
}
