/*
 * Edits a training plan. Two spinners pick an interval training and a plan, and each is drawn as a
 * horizontal bar chart. Ten step buttons raise or lower distance, time, calories, pace and speed
 * through view model commands. Charts are redrawn when a spinner selection changes or when the
 * view model reports new interval data for either selection. Holding a step button starts one
 * repeating timer, kept in _longPressTimer, that runs the matching command until the finger lifts
 * or the gesture is cancelled. Back and the up button only execute SaveCommand.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using BravoLia.Runner.Android.Helpers;
using BravoLia.Runner.Commons.Models.Utilities;
using BravoLia.Runner.Commons.ViewModels.Settings;
using Google.Android.Material.TextField;
using MikePhil.Charting.Charts;
using MvvmCross.Platforms.Android.Binding.Views;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading;

namespace BravoLia.Runner.Android.Activities
{
    [Activity(Label = "editplan", Name = "bravoLia.Runner.Android.Activities.SelectPlanEdit", LaunchMode = LaunchMode.SingleInstance)]    
    public class SelectPlanEdit : BaseFragmentActivityWithTelemetry<SelectPlanEditViewModel>, View.IOnLongClickListener, View.IOnTouchListener
    {

		/// <summary>
		/// Spinner for the interval training; each selection redraws _barchartIntervalTraining.
		/// </summary>
		private MvxSpinner _spinnerIntervalTraining;
		private MvxSpinner _spinnerPlan;

		/// <summary>
		/// Charts filled by ChartHelper from the view model's interval data for the current
		/// interval training and plan.
		/// </summary>
		private HorizontalBarChart _barchartIntervalTraining;
		private HorizontalBarChart _barchartPlan;


        /// <summary>
        /// Step buttons; each has this activity as both long-click and touch listener, and
        /// OnLongClick and OnTouch tell them apart by reference.
        /// </summary>
        private Button _buttonDistanceUp;
        private Button _buttonDistanceDown;
        private Button _buttonTimeUp;
        private Button _buttonTimeDown;
        private Button _buttonCaloriesUp;
        private Button _buttonCaloriesDown;
        private Button _buttonPaceUp;
        private Button _buttonPaceDown;
        private Button _buttonSpeedUp;
        private Button _buttonSpeedDown;

        /// <summary>
        /// Repeat timer for the button being held; null until the first long press, then replaced
        /// on each new one.
        /// </summary>
        private Timer _longPressTimer;

        protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.selectPlanEditView);

			// Initialize the toolbar
			AndroidX.AppCompat.Widget.Toolbar toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
			SetSupportActionBar(toolbar);
			SupportActionBar.SetDisplayHomeAsUpEnabled(true); // Set up an up button
			SupportActionBar.SetDisplayShowHomeEnabled(true);


			//Spinner de tipo de training en el intervalo
			_spinnerIntervalTraining = FindViewById<MvxSpinner>(Resource.Id.spinner_interval);
			_spinnerIntervalTraining.ItemSelected += _spinnerIntervalTraining_ItemSelected;

            _barchartIntervalTraining = FindViewById<HorizontalBarChart>(Resource.Id.barchart_intervalTrainingCalculated);
			// Draws once at creation so the chart reflects current data before any selection or
			// property change.
			_refreshIntervalTrainingChart();


			//Spinner de tipo de plan
			_spinnerPlan = FindViewById<MvxSpinner>(Resource.Id.spinner_Plan);
			_spinnerPlan.ItemSelected += _spinnerPlan_ItemSelected;

            _barchartPlan = FindViewById<HorizontalBarChart>(Resource.Id.barchart_PlanCalculated);
			_refreshPlanChart();


			#region ++ - controls

            // The long click starts the repeat and the touch listener stops it, so each button
            // needs both.
            _buttonDistanceUp = FindViewById<Button>(Resource.Id.button_distance_up);
            _buttonDistanceUp.SetOnLongClickListener(this);
            _buttonDistanceUp.SetOnTouchListener(this);

            _buttonDistanceDown = FindViewById<Button>(Resource.Id.button_distance_down);
            _buttonDistanceDown.SetOnLongClickListener(this);
            _buttonDistanceDown.SetOnTouchListener(this);

			_buttonTimeUp = FindViewById<Button>(Resource.Id.button_time_up);
            _buttonTimeUp.SetOnLongClickListener(this);
            _buttonTimeUp.SetOnTouchListener(this);

            _buttonTimeDown = FindViewById<Button>(Resource.Id.button_time_down);
            _buttonTimeDown.SetOnLongClickListener(this);
            _buttonTimeDown.SetOnTouchListener(this);

			_buttonCaloriesUp = FindViewById<Button>(Resource.Id.button_calories_up);
            _buttonCaloriesUp.SetOnLongClickListener(this);
            _buttonCaloriesUp.SetOnTouchListener(this);

            _buttonCaloriesDown = FindViewById<Button>(Resource.Id.button_calories_down);
            _buttonCaloriesDown.SetOnLongClickListener(this);
            _buttonCaloriesDown.SetOnTouchListener(this);

			_buttonPaceUp = FindViewById<Button>(Resource.Id.button_pace_up);
            _buttonPaceUp.SetOnLongClickListener(this);
            _buttonPaceUp.SetOnTouchListener(this);

            _buttonPaceDown = FindViewById<Button>(Resource.Id.button_pace_down);
            _buttonPaceDown.SetOnLongClickListener(this);
            _buttonPaceDown.SetOnTouchListener(this);

			_buttonSpeedUp = FindViewById<Button>(Resource.Id.button_avgspeed_up);
            _buttonSpeedUp.SetOnLongClickListener(this);
            _buttonSpeedUp.SetOnTouchListener(this);

            _buttonSpeedDown = FindViewById<Button>(Resource.Id.button_avgspeed_down);
            _buttonSpeedDown.SetOnLongClickListener(this);
            _buttonSpeedDown.SetOnTouchListener(this);
            #endregion

			// Subscribed after all charts exist, so a property change handled here never finds a
			// chart that is still null.
			ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property names are compared as plain strings, so renaming those view model
            // properties would stop these refreshes without any error.
            if (e.PropertyName == "SelectedIntervalTraining_Interval_AllData")
            {
                _refreshIntervalTrainingChart();
            }

            if (e.PropertyName == "SelectedPlan_Interval_AllData")
            {
                _refreshPlanChart();
            }

        }

        protected override void OnResume()
		{
			ViewModel.OnResume();
			base.OnResume();

			SetToolBar();
		}

		private void _spinnerIntervalTraining_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			_refreshIntervalTrainingChart();
		}

		private void _spinnerPlan_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
			_refreshPlanChart();
        }

		public override void OnBackPressed()
		{
			// Back never calls the base handler; only SaveCommand runs, so leaving the screen
			// depends on that command.
			ViewModel.SaveCommand.Execute();
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId == global::Android.Resource.Id.Home)
			{
				OnBackPressed();
				return true;
			}
			return base.OnOptionsItemSelected(item);
		}


		private void _refreshIntervalTrainingChart()
		{
			// Both charts are filled by the same helper, each with its own data and chart.
			ChartHelper.PopulateIntervalTrainingChart(this.ViewModel.SelectedIntervalTraining_Interval_AllData, _barchartIntervalTraining);
            // Invalidate is posted through RunOnUiThread, so the redraw happens on the UI thread
            // whichever thread called this method.
            RunOnUiThread(() =>
            {
                _barchartIntervalTraining.Invalidate();
            });
		}


		private void _refreshPlanChart()
		{
			// Same steps as the interval chart, applied to the plan's data and chart.
			ChartHelper.PopulateIntervalTrainingChart(this.ViewModel.SelectedPlan_Interval_AllData, _barchartPlan);
            RunOnUiThread(() =>
            {
                _barchartPlan.Invalidate();
            });
           
		}


		private void SetToolBar()
		{
			SupportActionBar.Title = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(this.ViewModel.TextSource.GetText("String_TrainingType").ToLower());
			SupportActionBar.Subtitle = string.Empty;
			TextView textViewDurationInfo = FindViewById<TextView>(Resource.Id.toolbarTextView_DurationInfo);
			textViewDurationInfo.Visibility = ViewStates.Gone;
		}


        public bool OnLongClick(View? v)
        {
            // Disposes any previous repeat so at most one timer runs; even if v matches no button,
            // the old timer is stopped.
            _longPressTimer?.Dispose();
            if (v == _buttonDistanceUp)
            {
                int state = 0;
                PrinovoLogger<SelectPlanEdit>.Trace("LONGPRESS Distance Increase Begin");
                // The timer first fires 300 ms after the long press and then every 200 ms. A hold
                // lasting one second past the long press runs the command at 300, 500, 700 and 900
                // ms, four times in all. Callbacks run on a thread-pool thread, not the UI thread.
                _longPressTimer = new Timer(state =>
                {
                    PrinovoLogger<SelectPlanEdit>.Trace("Increase distance");
                    ViewModel.IncrementDistanceCommand.Execute();

                }, state, 300, 200);
            }

            // The remaining blocks repeat the same pattern for another button and command; the
            // buttons are distinct views, so at most one block matches.
            if (v == _buttonTimeUp)
            {
                int state = 0;
                PrinovoLogger<SelectPlanEdit>.Trace("LONGPRESS Time Increase Begin");
                _longPressTimer = new Timer(state =>
                {
                    PrinovoLogger<SelectPlanEdit>.Trace("Increase time");
                    ViewModel.IncrementTimeCommand.Execute();

                }, state, 300, 200);
            }

            if (v == _buttonDistanceDown)
            {
                int state = 0;
                PrinovoLogger<SelectPlanEdit>.Trace("LONGPRESS Distance Decrease Begin");
                _longPressTimer = new Timer(state =>
                {
                    PrinovoLogger<SelectPlanEdit>.Trace("Decrease distance");
                    ViewModel.DecrementDistanceCommand.Execute();

                }, state, 300, 200);
            }

            if (v == _buttonTimeDown)
            {
                int state = 0;
                PrinovoLogger<SelectPlanEdit>.Trace("LONGPRESS Time Decrease Begin");
                _longPressTimer = new Timer(state =>
                {
                    PrinovoLogger<SelectPlanEdit>.Trace("Decrease time");
                    ViewModel.DecrementTimeCommand.Execute();

                }, state, 300, 200);
            }

            if (v == _buttonCaloriesUp)
            {
                int state = 0;
                PrinovoLogger<SelectPlanEdit>.Trace("LONGPRESS Calories Increase Begin");
                _longPressTimer = new Timer(state =>
                {
                    PrinovoLogger<SelectPlanEdit>.Trace("Increase calories");
                    ViewModel.IncrementCaloriesCommand.Execute();

                }, state, 300, 200);
            }

            if (v == _buttonCaloriesDown)
            {
                int state = 0;
                PrinovoLogger<SelectPlanEdit>.Trace("LONGPRESS Calories Decrease Begin");
                _longPressTimer = new Timer(state =>
                {
                    PrinovoLogger<SelectPlanEdit>.Trace("Decrease calories");
                    ViewModel.DecrementCaloriesCommand.Execute();

                }, state, 300, 200);
            }

            if (v == _buttonPaceUp)
            {
                int state = 0;
                PrinovoLogger<SelectPlanEdit>.Trace("LONGPRESS Pace Increase Begin");
                _longPressTimer = new Timer(state =>
                {
                    PrinovoLogger<SelectPlanEdit>.Trace("Increase pace");
                    ViewModel.IncrementPaceCommand.Execute();

                }, state, 300, 200);
            }

            if (v == _buttonPaceDown)
            {
                int state = 0;
                PrinovoLogger<SelectPlanEdit>.Trace("LONGPRESS Pace Decrease Begin");
                _longPressTimer = new Timer(state =>
                {
                    PrinovoLogger<SelectPlanEdit>.Trace("Decrease pace");
                    ViewModel.DecrementPaceCommand.Execute();

                }, state, 300, 200);
            }

            if (v == _buttonSpeedUp)
            {
                int state = 0;
                PrinovoLogger<SelectPlanEdit>.Trace("LONGPRESS Speed Increase Begin");
                _longPressTimer = new Timer(state =>
                {
                    PrinovoLogger<SelectPlanEdit>.Trace("Increase Speed");
                    ViewModel.IncrementSpeedCommand.Execute();
                    
                }, state, 300, 200);
            }

            if (v == _buttonSpeedDown)
            {
                int state = 0;
                PrinovoLogger<SelectPlanEdit>.Trace("LONGPRESS Speed Decrease Begin");
                _longPressTimer = new Timer(state =>
                {
                    PrinovoLogger<SelectPlanEdit>.Trace("Decrease Speed");
                    ViewModel.DecrementSpeedCommand.Execute();

                }, state, 300, 200);
            }
                        
            // Returning false leaves the long click unconsumed, so the view's own handling still
            // runs.
            return false;
        }

        /// <summary>
        /// Only the Up or Cancel action on a step button ends the repeat; other actions leave the
        /// timer running.
        /// </summary>
        public bool OnTouch(View? v, MotionEvent? e)
        {
            // A Cancel stops the repeat whichever view reports it. Up is checked for each step
            // button, which covers every view this listener is attached to.
            if (e.Action == MotionEventActions.Cancel ||
                (v == _buttonDistanceUp && e.Action == MotionEventActions.Up) ||
                (v == _buttonDistanceDown && e.Action == MotionEventActions.Up) ||
                (v == _buttonTimeUp && e.Action == MotionEventActions.Up) ||
                (v == _buttonTimeDown && e.Action == MotionEventActions.Up) ||
                (v == _buttonCaloriesUp && e.Action == MotionEventActions.Up) ||
                (v == _buttonCaloriesDown && e.Action == MotionEventActions.Up) ||
                (v == _buttonPaceUp && e.Action == MotionEventActions.Up) ||
                (v == _buttonPaceDown && e.Action == MotionEventActions.Up) ||
                (v == _buttonSpeedUp && e.Action == MotionEventActions.Up) ||
                (v == _buttonSpeedDown && e.Action == MotionEventActions.Up))
            {
                PrinovoLogger<SelectPlanEdit>.Trace("LONGPRESS End");
                // Disposing stops further callbacks; the field keeps the disposed timer, which the
                // next long press disposes again before replacing it.
                _longPressTimer?.Dispose();
            }

            // Returning false lets the button still process the touch, so its press state and
            // click handling continue.
            return false;
        }


    }
}
