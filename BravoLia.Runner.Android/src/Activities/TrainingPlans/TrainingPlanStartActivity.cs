/*
 * Lets the user pick a training plan start date. Tapping the date text opens a date picker
 * fragment seeded with the view model's StartDate; this activity is passed as the date-set
 * listener, so the chosen date returns through OnDateSet. There the picker's zero-based month is
 * converted and the new date is written to the view model, followed by an explicit
 * property-changed notification for StartDate.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using BravoLia.Runner.Android.Fragments;
using BravoLia.Runner.Commons.ViewModels.TrainingPlans;
using System;

namespace BravoLia.Runner.Android.Activities.TrainingPlans
{
    [Activity(
        Label = "TrainingPlanStart",
        Theme = "@style/AppTheme",
        LaunchMode = LaunchMode.SingleTop,
        Name = "bravoLia.Runner.Android.Activities.TrainingPlans.TrainingPlanStartActivity")]
    public class TrainingPlanStartActivity : BaseActivity<TrainingPlanStartViewModel>, DatePickerDialog.IOnDateSetListener
    {
        /// <summary>
        /// datePickerText
        /// </summary>
        private TextView datePickerText;

        /// <summary>
        /// OnCreate
        /// </summary>
        /// <param name="bundle">bundle</param>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.TrainingPlanStartScreen);
            this.datePickerText = (TextView)FindViewById(Resource.Id.datePickerText);
            // Not focusable, so a tap goes straight to the Click handler below instead of first
            // giving the field focus.
            this.datePickerText.Focusable = false;

            this.datePickerText.Click += this.DatePickerText_Click;
        }

		/// <summary>
		/// DatePickerText_Click
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">EventArgs</param>
		void DatePickerText_Click(object sender, System.EventArgs e)
		{
			// The activity is passed both as context and as the IOnDateSetListener, which is how
			// OnDateSet below receives the picked date.
			DatePickerDialogFragment frag = new DatePickerDialogFragment(this, Convert.ToDateTime(this.ViewModel.StartDate.Date), this);
			// The fragment is added under the tag "date" in the support fragment manager, which
			// shows it as a dialog.
			frag.Show(this.SupportFragmentManager, "date");
		}

        /// <summary>
        /// On back pressed
        /// </summary>
        public override void OnBackPressed()
        {
            base.OnBackPressed();
        }

        /// <summary>
        /// Date Set
        /// </summary>
        /// <param name="view">view</param>
        /// <param name="year">selected year</param>
        /// <param name="monthOfYear">month</param>
        /// <param name="dayOfMonth">day</param>
        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            // DatePicker months run from 0 to 11, so one is added: picking March 5 gives
            // monthOfYear 2 and a date with month 3, day 5.
            this.ViewModel.StartDate = new DateTime(year, monthOfYear + 1, dayOfMonth);
            // Raised explicitly after the assignment so views bound to StartDate are refreshed
            // with the picked date.
            this.ViewModel.RaisePropertyChanged(() => this.ViewModel.StartDate);
        }
    }
}
