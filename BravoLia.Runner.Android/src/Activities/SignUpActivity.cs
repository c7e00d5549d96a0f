/*
 * Sign-up screen whose birthday field opens a date picker dialog instead of taking typed input.
 * The activity is itself the dialog's date-set listener, so the date the user picks is written
 * straight to the view model's Birthday.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using BravoLia.Runner.Android.Fragments;
using BravoLia.Runner.Commons.ViewModels;
using System;
using static Android.App.DatePickerDialog;

namespace BravoLia.Runner.Android.Activities
{

    [Activity(Label = "signup", LaunchMode = LaunchMode.SingleTop, Name = "bravoLia.Runner.Android.Activities.SignUpActivity")]
    public class SignUpActivity : BaseActivity<SignUpViewModel>, IOnDateSetListener
    {
        /// <summary>
        /// Holds the birthday text view so its click handler is attached once, in OnCreate.
        /// </summary>
        private TextView datePickerText;

        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            // The picker's month is zero-based, so 1 is added. For example, March arrives as 2 and
            // becomes 3. The DateTime constructor throws if the combined date is invalid.
            ViewModel.Birthday = new DateTime(year, monthOfYear+1, dayOfMonth);
        }

        protected override void OnCreate(global::Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout._signup);
            this.datePickerText = (TextView)FindViewById(Resource.Id.date_picker_text);
            // Without focus the view cannot take keyboard input, so a tap acts only as a click
            // that opens the picker.
            this.datePickerText.Focusable = false;
            this.datePickerText.Click += this.DatePickerButton_Click;
            Window.SetSoftInputMode(SoftInput.AdjustPan);
        }

        private void DatePickerButton_Click(object sender, EventArgs e)
        {
            // show the date picker
            DatePickerDialogFragment frag = new DatePickerDialogFragment(this, Convert.ToDateTime(ViewModel.Birthday), this);
            // The current birthday is passed in as the dialog's starting date. The "date" tag
            // identifies the dialog fragment in the support fragment manager.
            frag.Show(SupportFragmentManager, "date");
        }
    }
}
