using AndroidX.Fragment.App;
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace BravoLia.Runner.Android.Fragments
{
    /// <summary>
    /// Shows a date picker that starts at the given date and reports the chosen date to the
    /// listener.
    /// </summary>
    class DatePickerDialogFragment : DialogFragment
    {
        readonly Context _context;

        /// <summary>
        /// The date that will appear as the fragment is created
        /// </summary>
        private DateTime _date;
        /// <summary>
        /// The listener invoked when the date is set.
        /// </summary>
        private readonly DatePickerDialog.IOnDateSetListener _listener;

        private const string DateTicksKey = "date_ticks";


        /// <summary>
        /// These constructors are used when Android recreates the dialog. The date is restored from
        /// the arguments and the listener is taken from the hosting activity when it implements it.
        /// </summary>
        public DatePickerDialogFragment()
        {
            _context = Application.Context;
        }

        public DatePickerDialogFragment(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
            _context = Application.Context;
        }

        public DatePickerDialogFragment(Context context, DateTime date, DatePickerDialog.IOnDateSetListener listener)
        {
            _context = context;
            _date = date;
            _listener = listener;
            Arguments = new Bundle();
            Arguments.PutLong(DateTicksKey, date.Ticks);
        }

        public override Dialog OnCreateDialog(Bundle savedState)
        {
            var date = Arguments != null && Arguments.ContainsKey(DateTicksKey)
                ? new DateTime(Arguments.GetLong(DateTicksKey))
                : _date;
            var listener = _listener ?? Activity as DatePickerDialog.IOnDateSetListener;
            // Android months are zero-based, so March (3) is passed as 2.
            return new DatePickerDialog(_context, listener, date.Year, date.Month - 1, date.Day);
        }
    }
}
