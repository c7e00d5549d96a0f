// Stand-in for Mono.Android's Android.App activity, application and dialog types, and the Android root (Manifest,
// Resource.Id): lifecycle methods do nothing by themselves (a host calls them through the Perform* hooks); a shown
// dialog is recorded in Android.Host.Device.Dialogs and a host presses its buttons with PressButton.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android
{
    /// <summary>
    /// Activities keep their views in a FrameLayout of their own, with Resource.Id.Content as its
    /// id, and dialogs keep their buttons in a list indexed by Android's negative button codes.
    /// </summary>
    public sealed class Manifest
    {
        public sealed class Permission
        {
            public const string AccessBackgroundLocation = "android.permission.ACCESS_BACKGROUND_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string ActivityRecognition = "android.permission.ACTIVITY_RECOGNITION";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }

    public sealed class Resource
    {
        public sealed class Id
        {
            public const int Home = 16908332;
            public const int Content = 16908290;
        }
    }
}

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Name { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public Content.PM.LaunchMode LaunchMode { get; set; }
        public Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    public class Application : ContextWrapper
    {
        static Context context;

        public Application() { Runtime.ResourceIdManager.UpdateIdValues(); }
        public Application(IntPtr javaReference, Runtime.JniHandleOwnership transfer) : this() { }

        /// <summary>The application's context; a host may set its own, else a plain Application.</summary>
        public static Context Context
        {
            // When no context has been set, this makes a plain Application and keeps it, unlike
            // Mono.Android, where it is the running app's context.
            get => context ??= new Application();
            set => context = value;
        }

        public override Context ApplicationContext => this;

        public virtual void OnCreate() { }
    }

    public class Activity : ContextWrapper
    {
        readonly FrameLayout _content;
        LayoutInflater _inflater;

        public Activity()
        {
            Runtime.ResourceIdManager.UpdateIdValues();
            Window = new Window();
            _content = new FrameLayout(this) { Id = Resource.Id.Content };
        }

        public virtual Intent Intent { get; set; }
        public Window Window { get; }
        public bool IsFinishing { get; private set; }
        public LayoutInflater LayoutInflater => _inflater ??= LayoutInflater.From(this);
        public MenuInflater MenuInflater => new MenuInflater(this);
        public View CurrentFocus => _content.FindFocus();

        // A host drives the lifecycle through these, in Android's order.
        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
        public void PerformStart() => OnStart();
        public virtual void PerformResume() => OnResume();
        public virtual void PerformPause() => OnPause();
        public void PerformStop() => OnStop();
        public virtual void PerformDestroy() => OnDestroy();
        public void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) => false;

        /// <summary>Back finishes the activity, as on Android.</summary>
        public virtual void OnBackPressed() => Finish();

        /// <summary>The activity is taken off the screen by what showed it (Android.Host.Device.Activities), once.</summary>
        public virtual void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            Host.Device.Activities?.Finish(this);
        }

        public virtual void SetContentView(int layoutResID)
        {
            _content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, _content);
        }

        public virtual void SetContentView(View view)
        {
            _content.RemoveAllViews();
            _content.AddView(view);
        }

        public View FindViewById(int id) => _content.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        /// <summary>No UI thread here: runs the action at once.</summary>
        public void RunOnUiThread(Action action) => action();

        /// <summary>
        /// The request code is ignored and nothing reaches OnActivityResult from here, unlike
        /// Android, where the started activity's result comes back with this code.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode) => StartActivity(intent);

        /// <summary>
        /// Here the permissions are only recorded, unlike Android, which asks the user and answers
        /// through OnRequestPermissionsResult.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            lock (Host.Device.RequestedPermissions) Host.Device.RequestedPermissions.AddRange(permissions);
        }
    }

    public class Dialog : Java.Lang.Object
    {
        public Dialog(Context context) { Context = context; }

        public Context Context { get; }
        public bool IsShowing { get; private set; }

        /// <summary>Shows the dialog: recorded in Android.Host.Device.Dialogs.</summary>
        public virtual void Show()
        {
            IsShowing = true;
            lock (Host.Device.Dialogs) Host.Device.Dialogs.Add(this);
        }

        public virtual void Dismiss() => IsShowing = false;

        /// <summary>Raised on Android by back or a tap outside; no host here cancels a dialog that way.</summary>
        public event EventHandler CancelEvent;
    }

    public class AlertDialog : Dialog
    {
        readonly List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>> _buttons = new List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();

        protected AlertDialog(Context context) : base(context) { }

        public string Title { get; private set; }
        public string Message { get; private set; }
        /// <summary>The button texts: positive, negative, neutral (those set).</summary>
        public IEnumerable<string> Buttons => _buttons.Where(b => b.Key != null).Select(b => b.Key);

        public void SetTitle(string title) => Title = title;
        public void SetMessage(string message) => Message = message;
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(-1, text, handler);

        internal void SetButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
        {
            while (_buttons.Count < -which)
                _buttons.Add(default);
            _buttons[-which - 1] = new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler);
        }

        /// <summary>Hook for a host: presses the button with this text, as a user would (the dialog closes).</summary>
        public void PressButton(string text)
        {
            int index = _buttons.FindIndex(b => b.Key == text);
            if (index < 0)
                throw new ArgumentException("no button " + text);
            Dismiss();
            _buttons[index].Value?.Invoke(this, new DialogClickEventArgs(-index - 1));
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog _dialog;

            public Builder(Context context) { _dialog = new AlertDialog(context); }

            public Builder SetTitle(string title) { _dialog.SetTitle(title); return this; }
            public Builder SetMessage(string message) { _dialog.SetMessage(message); return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _dialog.SetButton(-1, text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _dialog.SetButton(-2, text, handler); return this; }
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { _dialog.SetButton(-3, text, handler); return this; }
            /// <summary>
            /// Each call hands back the same dialog, unlike Android, whose Builder makes a new one
            /// on every Create.
            /// </summary>
            public AlertDialog Create() => _dialog;
        }
    }

    /// <summary>Its OK button hands the picker's date (set by a host with DatePicker.UpdateDate) to the listener.</summary>
    public class DatePickerDialog : AlertDialog
    {
        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base(context)
        {
            DatePicker = new DatePicker(context);
            DatePicker.UpdateDate(year, month, dayOfMonth);
            SetButton(-1, "OK", (s, e) => listener?.OnDateSet(DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth));
            SetButton(-2, "Cancel", null);
        }

        public DatePicker DatePicker { get; }

        public interface IOnDateSetListener : Runtime.IJavaObject
        {
            void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
        }
    }

    /// <summary>Its OK button hands the picker's time (set by a host on TimePicker) to the listener.</summary>
    public class TimePickerDialog : AlertDialog
    {
        public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            // The is24HourView argument is ignored, unlike Android, which uses it to pick the
            // picker's clock format.
            TimePicker = new TimePicker(context) { Hour = hourOfDay, Minute = minute };
            SetButton(-1, "OK", (s, e) => listener?.OnTimeSet(TimePicker, TimePicker.Hour, TimePicker.Minute));
            SetButton(-2, "Cancel", null);
        }

        public TimePicker TimePicker { get; }

        public interface IOnTimeSetListener : Runtime.IJavaObject
        {
            void OnTimeSet(TimePicker view, int hourOfDay, int minute);
        }
    }
}
