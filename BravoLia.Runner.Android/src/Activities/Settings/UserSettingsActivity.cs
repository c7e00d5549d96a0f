/*
 * Edits the user's settings. The weight field is synced by hand: each focus change and each Done
 * key pushes its text into the view model and reads the result back into the field. The birthday
 * is picked in a DatePickerDialogFragment, with this activity acting as the IOnDateSetListener
 * that stores the chosen date. Before the screen closes, focus is moved to other fields so that a
 * weight still being edited is stored. The toolbar gets an up arrow and a title from the view
 * model's text source.
 */
using System;
using System.Globalization;
using Android.App;
using Android.OS;
using Android.Preferences;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using BravoLia.Runner.Commons.ViewModels.Settings;
using BravoLia.Runner.Android.Activities.Settings;
using BravoLia.Runner.Android.Fragments;

namespace BravoLia.Runner.Android.Activities.Settings
{
    [Activity(Label = "user"
        , Theme = "@style/AppTheme",
        LaunchMode = global::Android.Content.PM.LaunchMode.SingleTop, 
        Name = "bravoLia.Runner.Android.Activities.Settings.UserSettingsActivity")]
    public class UserSettingsActivity : BaseActivity<UserSettingsViewModel>, DatePickerDialog.IOnDateSetListener
    {
        /// <summary>
        /// A non-focusable text view that works as the button opening the birthday dialog.
        /// </summary>
        TextView datePickerText;
        EditText textWeight;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        
            SetContentView(Resource.Layout.user_settings);

            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);

            datePickerText = (TextView)FindViewById(Resource.Id.date_picker_text);
            // Making it non-focusable lets a single tap raise Click at once instead of first
            // taking focus.
            datePickerText.Focusable= false;
            datePickerText.Click += DatePickerButton_Click;

            textWeight = (EditText)FindViewById(Resource.Id.txtWeight);
            textWeight.FocusChange += TextWeight_FocusChange;
            textWeight.EditorAction += TextWeight_EditorAction;
            // The starting weight is copied from the view model by code, not by a binding.
            textWeight.Text = ViewModel.Weight;
            
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowHomeEnabled(true);
            Window.SetSoftInputMode(SoftInput.StateHidden);
        }

        void TextWeight_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            if (e.ActionId == global::Android.Views.InputMethods.ImeAction.Done)
            {
                // Writing the text and then reading it back means the field shows whatever Weight
                // returns after its setter ran.
                ViewModel.Weight = textWeight.Text;
                textWeight.Text = ViewModel.Weight;
            }
        }

        void TextWeight_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            // Runs on both gaining and losing focus, since HasFocus is not checked.
            ViewModel.Weight = textWeight.Text;
            textWeight.Text = ViewModel.Weight;
        }

        protected override void OnResume()
        {
            base.OnResume();
            SetToolBar();
        }

        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            // DatePicker months count from zero, while DateTime months run from 1 to 12, so
            // January arrives as 0 and is stored as month 1.
            ViewModel.Birthday = new DateTime(year, monthOfYear + 1, dayOfMonth);
        }

        void DatePickerButton_Click(object sender, EventArgs e)
        {
            // Convert.ToDateTime turns Birthday into the dialog's starting date. Passing this
            // activity as the listener routes the picked date to OnDateSet.
            new DatePickerDialogFragment(this, Convert.ToDateTime(ViewModel.Birthday), this).Show(SupportFragmentManager, "date");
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

        public override void OnBackPressed()
        {
            // Moving focus to the email field and then the name field takes focus off the weight
            // field if it had it. TextWeight_FocusChange then stores the typed weight before the
            // screen closes.
            FindViewById<EditText>(Resource.Id.edittext_email).RequestFocus();
            FindViewById<EditText>(Resource.Id.edittext_name).RequestFocus();
            base.OnBackPressed();
        }

        void SetToolBar()
        {
            // The text is lowercased before ToTitleCase because ToTitleCase leaves all-capital
            // words unchanged.
            SupportActionBar.Title = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(ViewModel.TextSource.GetText("String_User").ToLower());
            // Clears any subtitle left on the action bar.
            SupportActionBar.Subtitle = string.Empty;
            FindViewById(Resource.Id.view_user).Visibility = ViewStates.Gone;            
        }
    }
}
