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

    private const string TimeTicksKey = "time_ticks";

    /// <summary>
    /// Used by the system when it recreates the fragment; the time comes back from the saved state,
    /// while context and listener are taken from the hosting activity.
    /// </summary>
    public TimePickerDialogFragment()
    {
    }

    /// <summary>
    /// The time is kept in the saved state; a recreated fragment takes context and listener from its activity.
    /// </summary>
    public TimePickerDialogFragment(Context context, TimeSpan time, TimePickerDialog.IOnTimeSetListener listener)
    {
      _context = context;
      _time = time;
      _listener = listener;
    }

    public override void OnSaveInstanceState(Bundle outState)
    {
      base.OnSaveInstanceState(outState);
      outState.PutLong(TimeTicksKey, _time.Ticks);
    }

    public override Dialog OnCreateDialog(Bundle savedState)
    {
      if (savedState != null && savedState.ContainsKey(TimeTicksKey))
        _time = TimeSpan.FromTicks(savedState.GetLong(TimeTicksKey));
      return new TimePickerDialog(_context ?? Activity, _listener ?? Activity as TimePickerDialog.IOnTimeSetListener, _time.Hours, _time.Minutes, true);
    }
  }
}
