/*
 * Hosts the editor for one segment of an interval training. OnCreate inflates the layout and wires
 * two TimespanView duration pickers and the second distance field by hand. Each duration change
 * copies the picker's TotalSeconds into its matching view model property, so the view model
 * receives these values from code rather than from bindings. Next on the second distance field
 * hides the keyboard. The OnResume, OnBackPressed and OnDestroy overrides only call their base
 * methods.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Snackbar = Google.Android.Material.Snackbar.Snackbar;
using AndroidX.AppCompat.App;
using BravoLia.Runner.Android.Controls;
using BravoLia.Runner.Android.Fragments.IntervalTraining;
using BravoLia.Runner.Commons.ViewModels.IntervalTrainings;
using BravoLia.Runner.Android.Helpers;
using BravoLia.Commons.Models;

namespace BravoLia.Runner.Android.Activities.IntervalTraining
{
    [Activity(Label = "IntervalTrainingEditSegmentActivity"
        , Theme = "@style/AppTheme"
        , LaunchMode = global::Android.Content.PM.LaunchMode.SingleTop
        , Name = "bravoLia.Runner.Android.Activities.IntervalTraining.IntervalTrainingEditSegmentViewModel")]
    public class IntervalTrainingEditSegmentActivity : BaseActivity<IntervalTrainingEditSegmentViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.interval_training_edit_segment);

            TimespanView intervalTraining_duration1 = FindViewById<TimespanView>(Resource.Id.timespanview_duration1);
            TimespanView intervalTraining_duration2 = FindViewById<TimespanView>(Resource.Id.timespanview_duration2);
            EditText entryDistance2 = FindViewById<EditText>(Resource.Id.entry_distance2);

            // The pairing is fixed: duration1 feeds TotalSeconds1 and duration2 feeds
            // TotalSeconds2. Swapping the handlers would store each duration in the other slot.
            intervalTraining_duration1.OnValueChanged += Duration1_OnValueChanged;
            intervalTraining_duration2.OnValueChanged += Duration2_OnValueChanged;
            entryDistance2.EditorAction += Distance2EditorAction;            
        }

        void Duration1_OnValueChanged(object sender, EventArgs e)
        {
            // The cast assumes this handler is attached only to a TimespanView. TotalSeconds is
            // read at the moment of the change, so the view model gets the picker's newest value.
            ViewModel.TotalSeconds1 = ((TimespanView)sender).TotalSeconds;
        }

        void Duration2_OnValueChanged(object sender, EventArgs e)
        {
            ViewModel.TotalSeconds2 = ((TimespanView)sender).TotalSeconds;
        }

        void Distance2EditorAction(object sender, TextView.EditorActionEventArgs e)
        {            
            // Next on entry_distance2 hides the keyboard. Other actions are marked unhandled so
            // the default editor behaviour applies.
            if (e.ActionId == global::Android.Views.InputMethods.ImeAction.Next)
            {
                InputMethodManager inputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
                inputManager.HideSoftInputFromWindow(CurrentFocus.WindowToken, global::Android.Views.InputMethods.HideSoftInputFlags.NotAlways);
            }
            else
            {
                e.Handled = false;
            }
        }

        void OnSavedIntervalTraining(object sender, bool e)
        {
            // Leaves the screen the same way the back key does.
            OnBackPressed();
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
