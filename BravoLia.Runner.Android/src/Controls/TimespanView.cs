/*
 * Hours, minutes and seconds picker built from three spinners, holding its value as a TimeSpan and
 * exposing it as total seconds. Setting TotalSeconds moves the spinners to match. A spinner
 * selection rebuilds the TimeSpan from the chosen position plus the other two components and
 * raises OnValueChanged. XML constructors read the start value and enabled state before the
 * spinners exist, and Initialize then builds the adapters, applies that value and reapplies the
 * enabled state.
 */
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;

namespace BravoLia.Runner.Android.Controls
{
    public class TimespanView : LinearLayout
    {
        #region UI References
        private Spinner spinnerHours;
        private Spinner spinnerMinutes;
        private Spinner spinnerSeconds;
        #endregion

        #region Class Variables
        /// <summary>
        /// Kept apart from the base enabled state so it can be set before the spinners are inflated
        /// and copied onto them later.
        /// </summary>
        private bool _enabled = true;

        List<string> hours;
        List<string> minutes;
        List<string> seconds;
        #endregion

        #region Public Properties
        public delegate void ChangedEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Raised after each spinner selection, carrying the spinner's selection arguments rather
        /// than new ones.
        /// </summary>
        public event ChangedEventHandler OnValueChanged;

        /// <summary>
        /// The value the spinners mirror; the selection handlers rebuild it and TotalSeconds reads
        /// it.
        /// </summary>
        TimeSpan _totalTime { get; set; }
        public double TotalSeconds
        {
            get
            {
                return _totalTime.TotalSeconds;
            }
            set
            {
                // For example, 3725.5 selects 1 hour, 2 minutes and 5 seconds, while the half
                // second stays in the stored value until a spinner handler rebuilds it. The
                // null-conditional calls let this run before Initialize.
                _totalTime = TimeSpan.FromSeconds(value);

                spinnerHours?.SetSelection((int)_totalTime.TotalHours > 99 ? 99 : (int)_totalTime.TotalHours);
                spinnerMinutes?.SetSelection(_totalTime.Minutes);
                spinnerSeconds?.SetSelection(_totalTime.Seconds);
            }
        }

        public override bool Enabled
        {
            get 
            {
                return _enabled;
            }
            set
            {
                // Stored even while the spinners are null, which is the case when the XML
                // constructors set it before Initialize.
                _enabled = value;

                if(spinnerHours != null)
                {
                    spinnerHours.Enabled = _enabled;
                }
                if (spinnerMinutes != null)
                {
                    spinnerMinutes.Enabled = _enabled;
                }
                if (spinnerSeconds != null)
                {
                    spinnerSeconds.Enabled = _enabled;
                }
            }
        }
        #endregion

        #region Constructors
        public TimespanView(Context context) : base(context)
        {
            Initialize();
        }
        public TimespanView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var a = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.TimespanView, 0, 0);
            // Index 1 is the start value in seconds (default 0) and index 0 the enabled flag
            // (default true). Both are only stored here because the spinners do not exist yet.
            _totalTime = TimeSpan.FromSeconds(a.GetFloat(1, 0));
            Enabled = a.GetBoolean(0, true);
            a.Recycle();
            Initialize();
        }
        public TimespanView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            var a = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.TimespanView, 0, 0);
            _totalTime = TimeSpan.FromSeconds(a.GetFloat(1, 0));
            Enabled = a.GetBoolean(0, true);
            a.Recycle();
            Initialize();
        }
        private void Initialize()
        {
            Orientation = Orientation.Horizontal;
            Inflate(Context, Resource.Layout.TimespanView, this);

            spinnerHours = FindViewById<Spinner>(Resource.Id.spinnerHours);
            spinnerMinutes = FindViewById<Spinner>(Resource.Id.spinnerMinutes);
            spinnerSeconds = FindViewById<Spinner>(Resource.Id.spinnerSeconds);

            hours = new List<string>();
            // Holds 99 entries, 00 through 98, so a spinner position is the hour count itself.
            for (int i = 0; i < 99; i++) hours.Add(i.ToString("00"));

            var hoursAdapter = new ArrayAdapter<string>(Context, Resource.Layout.spinner_emphasis_item, hours);
            hoursAdapter.SetDropDownViewResource(Resource.Layout.spinner_item);
            spinnerHours.Adapter = hoursAdapter;
            spinnerHours.ItemSelected += SpinnerHours_ItemSelected;
            spinnerHours.SetSelection((int)_totalTime.TotalHours > 99 ? 99 : (int)_totalTime.TotalHours);

            minutes = new List<string>();
            // Positions 0 to 59 map directly to minutes, and the seconds list below works the same
            // way.
            for (int i = 0; i < 60; i++) minutes.Add(i.ToString("00"));

            var minutesAdapter = new ArrayAdapter<string>(Context, Resource.Layout.spinner_emphasis_item, minutes);
            minutesAdapter.SetDropDownViewResource(Resource.Layout.spinner_item);
            spinnerMinutes.Adapter = minutesAdapter;
            spinnerMinutes.ItemSelected += SpinnerMinutes_ItemSelected;
            spinnerMinutes.SetSelection(_totalTime.Minutes);

            seconds = new List<string>();
            for (int i = 0; i < 60; i++) seconds.Add(i.ToString("00"));

            var secondsAdapter = new ArrayAdapter<string>(Context, Resource.Layout.spinner_emphasis_item, seconds);
            secondsAdapter.SetDropDownViewResource(Resource.Layout.spinner_item);
            spinnerSeconds.Adapter = secondsAdapter;
            spinnerSeconds.ItemSelected += SpinnerSeconds_ItemSelected;
            spinnerSeconds.SetSelection(_totalTime.Seconds);

            // Reapplies the stored flag now that the spinners exist, so a disabled state read from
            // XML reaches them.
            Enabled = _enabled;
        }
        #endregion

        /// <summary>
        /// Rebuilds the total from the current hours and minutes plus the new seconds only, so
        /// fractions of a second are dropped. The spinner's own event arguments are passed on
        /// to listeners.
        /// </summary>
        private void SpinnerSeconds_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            _totalTime = new TimeSpan((int)_totalTime.TotalHours, _totalTime.Minutes, e.Position);
            OnValueChanged?.Invoke(this, e);
        }

        private void SpinnerMinutes_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // Whole hours come from TotalHours so values past 23 survive: at 25:10:05, choosing
            // minute 30 gives 25:30:05.
            _totalTime = new TimeSpan((int)_totalTime.TotalHours, e.Position, _totalTime.Seconds);
            OnValueChanged?.Invoke(this, e);
        }

        private void SpinnerHours_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // The position is the hour count. Minutes and seconds are kept, and any fraction of a
            // second is dropped.
            _totalTime = new TimeSpan(e.Position, _totalTime.Minutes, _totalTime.Seconds);
            OnValueChanged?.Invoke(this, e);
        }
    }
}
