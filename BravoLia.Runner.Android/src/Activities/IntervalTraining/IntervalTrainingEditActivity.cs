/*
 * Sets up the screen for editing one interval training and ties the view model's outcomes to
 * navigation and focus. OnCreate inflates the layout and attaches swipe-to-dismiss to the bound
 * interval list. It also wires the description field's keyboard action, installs the toolbar with
 * an up arrow and subscribes to two view model events. A saved training closes the screen through
 * OnBackPressed, and a missing title sends focus and the keyboard to the description field.
 * OnResume refreshes the view model before resuming, then sets the toolbar title.
 */
using System;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using BravoLia.Runner.Android.Fragments.IntervalTraining;
using BravoLia.Runner.Android.Helpers;
using BravoLia.Runner.Commons.ViewModels.IntervalTrainings;
using MvvmCross.DroidX.RecyclerView;

namespace BravoLia.Runner.Android.Activities.IntervalTraining
{
    [Activity(Label = "IntervalTrainingEditActivity"
        , Theme = "@style/AppTheme"
        , LaunchMode = global::Android.Content.PM.LaunchMode.SingleTop
        , Name = "bravoLia.Runner.Android.Activities.IntervalTraining.IntervalTrainingEditActivity")]
    public class IntervalTrainingEditActivity : BaseActivity<IntervalTrainingEditViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.interval_training_edit);

            MvxRecyclerView recyclerView = FindViewById<MvxRecyclerView>(Resource.Id.interval_training_recyclerview_intervals);

            // Swipe2DismissTouchHelperCallback decides which swipes remove rows; the helper has to
            // be attached to the same recycler view that the bindings fill.
            var touchHelper = new ItemTouchHelper(new Swipe2DismissTouchHelperCallback());
            touchHelper.AttachToRecyclerView(recyclerView);

            EditText entryDescription = FindViewById<EditText>(Resource.Id.edittext_description);

            // Next on the description keyboard hides the keyboard instead of moving focus to
            // another field.
            entryDescription.EditorAction += DescriptionEditorAction;

            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowHomeEnabled(true);

            // These subscriptions let the view model drive the screen: a save without a title
            // reopens the description field, and a finished save closes the activity.
            ViewModel.OnMissingTitle += OnMissingTitle;
            ViewModel.OnSavedIntervalTraining += OnSavedIntervalTraining;

            // Keeps the soft keyboard closed when the screen opens, so it appears only on a tap or
            // after a missing-title report.
            Window.SetSoftInputMode(SoftInput.StateHidden);
        }        

        void DescriptionEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            // Only Next is handled here. Any other action sets Handled to false so the platform's
            // default editor handling still runs.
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
            // Closing goes through OnBackPressed, so a save leaves the screen by the same path as
            // the back key and the up arrow.
            OnBackPressed();
        }

        void OnMissingTitle(object sender, bool e)
        {
            var entryDescription = FindViewById<EditText>(Resource.Id.edittext_description);

            // The field must accept focus from code before RequestFocus can move the caret there
            // and ShowSoftInput can open the keyboard on it.
            entryDescription.FocusableInTouchMode= true;
            entryDescription.RequestFocus();

            InputMethodManager inputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
            inputManager.ShowSoftInput(entryDescription, ShowFlags.Implicit);
        }

        protected override void OnResume()
        {
            // Refresh runs before base.OnResume so the view model data is current as the screen
            // comes back. SetToolBar runs afterwards, once the action bar exists.
            ViewModel.Refresh();
            base.OnResume();
            SetToolBar();
        }

        public override void OnBackPressed()
        {            
            base.OnBackPressed();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // android.R.id.home is the up arrow enabled in OnCreate; it is treated like back and
            // reported as consumed.
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                OnBackPressed();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        void SetToolBar()
        {
            // ToTitleCase leaves words in all capitals unchanged, so the text is lowercased first.
            // For example, "INTERVAL TRAINING" becomes "interval training" and then "Interval
            // Training".
            SupportActionBar.Title = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(ViewModel.TextSource.GetText("String_IntervalTrainingTitle").ToLower());
            // Hides the shared user view, which is not wanted on this screen.
            FindViewById(Resource.Id.view_user).Visibility = ViewStates.Gone;
        }
    }
}
