using System;

using Android.App;
using Android.Content;
using Android.OS;

using AndroidX.Fragment.App;

namespace BravoLia.Runner.Android.Fragments
{
  /// <summary>
  /// Hour and minute come from the TimeSpan; days and seconds are ignored and the picker is
  /// 24-hour.
  /// </summary>
  class TimePickerDialogFragment : AndroidX.Fragment.App.DialogFragment
  {
    private readonly Context _context;
    private TimeSpan _time;
    private readonly TimePickerDialog.IOnTimeSetListener _listener;

    /// <summary>
    /// State lives only in fields, so a fragment recreated by the system without this constructor
    /// loses context, time and listener.
    /// </summary>
    public TimePickerDialogFragment(Context context, TimeSpan time, TimePickerDialog.IOnTimeSetListener listener)
    {
      _context = context;
      _time = time;
      _listener = listener;
    }

    public override Dialog OnCreateDialog(Bundle savedState)
    {
      return new TimePickerDialog(_context, _listener, _time.Hours, _time.Minutes, true);
    }
  }
}
