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


        /// <summary>
        /// These constructors are used when Android recreates the dialog. They leave the date at
        /// its default value and the listener null.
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
        }

        public override Dialog OnCreateDialog(Bundle savedState)
        {
            // Android months are zero-based, so March (3) is passed as 2.
            return new DatePickerDialog(_context, _listener, _date.Year, _date.Month - 1, _date.Day);
        }
    }
}
