/*
 * Runs the change-password form for ChangePasswordViewModel. OnCreate inflates the form, installs
 * the toolbar as the support action bar and hooks focus-change handlers on the old, new and
 * confirm password fields. Each handler runs the matching view model check command when its field
 * loses focus, so checks happen in the order the user leaves the fields. OnResume titles the bar
 * from the view model's text source, and the up arrow acts as back.
 */
using System.Globalization;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using BravoLia.Runner.Commons.ViewModels.Settings;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace BravoLia.Runner.Android.Activities.Settings
{
    [Activity(
        Label = "changepwd",
        Theme = "@style/AppTheme",
        LaunchMode = LaunchMode.SingleTop,
        Name = "bravoLia.Runner.Android.Activities.Settings.ChangePasswordActivity")]
    public class ChangePasswordActivity : BaseActivity<ChangePasswordViewModel>
    {
        /// <summary>
        /// OnCreate Method
        /// </summary>
        /// <param name="bundle">bundle</param>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.ChangePasswordScreen);

            Toolbar toolbar = this.FindViewById<Toolbar>(Resource.Id.toolbarTop);
            // SupportActionBar reflects this toolbar only after this call, so the setup below and
            // SetToolBar need it first.
            this.SetSupportActionBar(toolbar);
            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            this.SupportActionBar.SetDisplayShowHomeEnabled(true);

            // The three ids must exist in ChangePasswordScreen; if one is missing FindViewById
            // returns null and its subscription below throws.
            EditText oldPwd = this.FindViewById<EditText>(Resource.Id.changePwd_oldPassword);
            EditText newPwd = this.FindViewById<EditText>(Resource.Id.changePwd_newPassword);
            EditText conNewPwd = this.FindViewById<EditText>(Resource.Id.changePwd_confirmNewPassword);

            // Handlers are attached once per OnCreate; the event fires on both focus gain and
            // focus loss, and each handler filters for the loss itself.
            oldPwd.FocusChange += this.OldPassword_FocusChange;
            newPwd.FocusChange += this.NewPassword_FocusChange;
            conNewPwd.FocusChange += this.ConfirmNewPassword_FocusChange;
        }

        /// <summary>
        /// On Resume Method
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            this.SetToolBar();
        }

        /// <summary>
        /// Confirmed New Password Focus Changed
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">events</param>
        private void ConfirmNewPassword_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            // Gaining focus raises this event too; only the loss runs the check, so the field is
            // checked after the user has left it.
            if (!e.HasFocus)
            {
                this.ViewModel.CheckConfirmNewPasswordCommand.Execute();
            }
        }

        /// <summary>
        /// New Password Focus Changed
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">events</param>
        private void NewPassword_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            // Same rule as the confirm field: the new password is checked once focus moves away,
            // for example when the user taps the confirm field.
            if (!e.HasFocus)
            {
                this.ViewModel.CheckNewPasswordCommand.Execute();
            }
        }

        /// <summary>
        /// Old Password Focus Changed
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">events</param>
        private void OldPassword_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            // Every time this field is left the check runs again, so editing and leaving it twice
            // runs the old password check twice.
            if (!e.HasFocus)
            {
                this.ViewModel.CheckOldPasswordCommand.Execute();
            }
        }

        /// <summary>
        /// Set Activity Toolbar
        /// </summary>
        private void SetToolBar()
        {
            // Lowered before title-casing because ToTitleCase leaves all-caps words untouched:
            // "ABC DEF" stays as is, "abc def" becomes "Abc Def".
            this.SupportActionBar.Title = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(this.ViewModel.TextSource.GetText("String_ChangePassword").ToLower());
            this.SupportActionBar.Subtitle = string.Empty;
            this.FindViewById(Resource.Id.iconsLayout).Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Options Item Selected
        /// </summary>
        /// <param name="item">item</param>
        /// <returns>Bool</returns>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                this.OnBackPressed();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
