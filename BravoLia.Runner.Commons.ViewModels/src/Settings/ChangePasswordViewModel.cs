/*
 * Drives a change-password form made of three bound text fields, three check commands that
 * validate one field each, and a submit command that sends the form to Proxy.ChangePassword. Each
 * check command sets a private validity flag and an error message for its field. It then raises a
 * change for ChangePasswordButtonIsEnabled, a computed property that is true only while all three
 * flags are true. Editing a field through its setter leaves its flag untouched, so the flag
 * changes only when the matching check command runs. A failed submission clears every field and
 * flag, and the user starts over.
 */
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Proxies;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System;
using System.Linq;

namespace BravoLia.Runner.Commons.ViewModels.Settings
{
    public class ChangePasswordViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;

        /// <summary>
        /// Result of the last check command run for each field. ChangePasswordButtonIsEnabled
        /// combines the three, and all start false, so the button starts disabled.
        /// </summary>
        private bool isOldPasswordValid;
        private bool isNewPasswordValid;
        private bool isConfirmNewPasswordValid;

        private string _oldpassword;
        private string _newpassword;
        private string _confirmnewpassword;

        /// <summary>
        /// Text shown under each field. An empty string means no error; a check that fails sets a
        /// localized message.
        /// </summary>
        private string _oldpassworderrormessage;
        private string _newpassworderrormessage;
        private string _confirmnewpassworderrormessage;

        /// <summary>
        /// Passes the same name to BaseViewModel that DeviceSettingsViewModel and
        /// MusicSettingsViewModel pass.
        /// </summary>
        public ChangePasswordViewModel(IMvxNavigationService navigationService)
            : base("Settings.json")
        {
            _navigationService = navigationService;
        }

        /// <summary>
        /// Each read of a command property builds a new MvxCommand around the private
        /// implementation method.
        /// </summary>
        public MvxCommand ChangePasswordCommand
        {
            get { return new MvxCommand(ChangePasswordCommandImplementation); }
        }

        public MvxCommand CheckOldPasswordCommand
        {
            get { return new MvxCommand(CheckOldPasswordCommandImplementation); }
        }

        public MvxCommand CheckNewPasswordCommand
        {
            get { return new MvxCommand(CheckNewPasswordCommandImplementation); }
        }

        public MvxCommand CheckConfirmNewPasswordCommand
        {
            get { return new MvxCommand(CheckConfirmNewPasswordCommandImplementation); }
        }

        /// <summary>
        /// Sends the old, new and confirmation values to the proxy and awaits a boolean. On true it
        /// shows the success alert and navigates to UserSettingsViewModel; on false it shows the
        /// error alert and resets the form.
        /// </summary>
        private async void ChangePasswordCommandImplementation()
        {
            bool result = await Proxy.ChangePassword(OldPassword, NewPassword, ConfirmNewPassword);
            // The alert service is resolved from the MvvmCross IoC container on each submission.
            var us = Mvx.IoCProvider.Resolve<IUserInteraction>();
            if (result)
            {
                await us.AlertAsync(TextSource.GetText("ChangePasswordForm_Success"), "");
                await _navigationService.Navigate<UserSettingsViewModel>();
            }
            else
            {
                await us.AlertAsync(TextSource.GetText("ChangePasswordForm_Error"), "");
                // Assigning through the properties rather than the backing fields raises change
                // notifications, so the bound inputs clear.
                OldPassword = NewPassword = ConfirmNewPassword = string.Empty;
                isOldPasswordValid = isNewPasswordValid = isConfirmNewPasswordValid = false;
                // ChangePasswordButtonIsEnabled has no setter, so its change must be raised
                // explicitly after the flags are reset.
                await RaisePropertyChanged(() => ChangePasswordButtonIsEnabled);
            }
        }

        /// <summary>
        /// Empty input marks the field invalid but shows no message. Input failing MatchPassword
        /// shows the criteria message, and anything else is valid. Example: "runner" has no digit
        /// and fails, while "runner1" passes.
        /// </summary>
        private void CheckOldPasswordCommandImplementation()
        {
            if (string.IsNullOrEmpty(OldPassword))
            {
                isOldPasswordValid = false;
                RaisePropertyChanged(() => ChangePasswordButtonIsEnabled);
                this.OldPasswordErrorMessage = "";
                return;
            }

            if (!MatchPassword(OldPassword))
            {
                isOldPasswordValid = false;
                RaisePropertyChanged(() => ChangePasswordButtonIsEnabled);
                this.OldPasswordErrorMessage = TextSource.GetText("Shared_PasswordNotMatchCriteria");
                return;
            }

            isOldPasswordValid = true;
            this.OldPasswordErrorMessage = "";
            RaisePropertyChanged(() => ChangePasswordButtonIsEnabled);
        }

        /// <summary>
        /// Runs the same empty and criteria steps as the old-password check, then compares the
        /// value with the confirmation.
        /// </summary>
        private void CheckNewPasswordCommandImplementation()
        {
            if (string.IsNullOrEmpty(NewPassword))
            {
                isNewPasswordValid = false;
                RaisePropertyChanged(() => ChangePasswordButtonIsEnabled);
                this.NewPasswordErrorMessage = "";
                return;
            }

            if (!MatchPassword(NewPassword))
            {
                isNewPasswordValid = false;
                RaisePropertyChanged(() => ChangePasswordButtonIsEnabled);
                this.NewPasswordErrorMessage = TextSource.GetText("Shared_PasswordNotMatchCriteria");
                return;
            }

            // The new password counts as valid when the old password or the confirmation is still
            // empty, or when it equals the confirmation. Example: old filled, new "abc123" and
            // confirm "abc124" give the mismatch message; with confirm still empty it is accepted.
            if (string.IsNullOrEmpty(OldPassword) || string.IsNullOrEmpty(ConfirmNewPassword)
                                                           || NewPassword == ConfirmNewPassword)
            {
                isNewPasswordValid = true;
                this.NewPasswordErrorMessage = "";
                RaisePropertyChanged(() => ChangePasswordButtonIsEnabled);
            }
            else
            {
                isNewPasswordValid = false;
                this.NewPasswordErrorMessage = TextSource.GetText("ChangePasswordForm_NewOldPasswordNotEquals");
                // Also raises a change for NewPassword itself before the button state.
                RaisePropertyChanged(() => NewPassword);
                RaisePropertyChanged(() => ChangePasswordButtonIsEnabled);
            }
        }

        /// <summary>
        /// Mirrors the new-password check for the confirmation field.
        /// </summary>
        private void CheckConfirmNewPasswordCommandImplementation()
        {
            if (string.IsNullOrEmpty(ConfirmNewPassword))
            {
                isConfirmNewPasswordValid = false;
                RaisePropertyChanged(() => ChangePasswordButtonIsEnabled);
                this.ConfirmNewPasswordErrorMessage = "";
                return;
            }

            if (!MatchPassword(ConfirmNewPassword))
            {
                isConfirmNewPasswordValid = false;
                RaisePropertyChanged(() => ChangePasswordButtonIsEnabled);
                this.ConfirmNewPasswordErrorMessage = TextSource.GetText("Shared_PasswordNotMatchCriteria");
                return;
            }

            // Valid when NewPassword is empty or the two values are equal. A non-empty NewPassword
            // that differs sets the mismatch message.
            if (string.IsNullOrEmpty(NewPassword) || string.IsNullOrEmpty(NewPassword)
                                                  || NewPassword == ConfirmNewPassword)
            {
                isConfirmNewPasswordValid = true;
                this.ConfirmNewPasswordErrorMessage = "";
                RaisePropertyChanged(() => ChangePasswordButtonIsEnabled);
            }
            else
            {
                isConfirmNewPasswordValid = false;
                RaisePropertyChanged(() => ChangePasswordButtonIsEnabled);
                this.ConfirmNewPasswordErrorMessage = TextSource.GetText("ChangePasswordForm_NewOldPasswordNotEquals");
            }
        }

        public string OldPassword
        {
            get
            {
                return this._oldpassword;
            }
            set
            {
                SetProperty(ref this._oldpassword, value);
            }
        }

        public string NewPassword
        {
            get
            {
                return this._newpassword;
            }
            set
            {
                SetProperty(ref this._newpassword, value);
            }
        }

        public string ConfirmNewPassword
        {
            get
            {
                return this._confirmnewpassword;
            }
            set
            {
                SetProperty(ref this._confirmnewpassword, value);
            }
        }

        public string OldPasswordErrorMessage
        {
            get
            {
                return this._oldpassworderrormessage;
            }
            set
            {
                SetProperty(ref this._oldpassworderrormessage, value);
            }
        }

        public string NewPasswordErrorMessage
        {
            get
            {
                return this._newpassworderrormessage;
            }
            set
            {
                SetProperty(ref this._newpassworderrormessage, value);
            }
        }

        public string ConfirmNewPasswordErrorMessage
        {
            get
            {
                return this._confirmnewpassworderrormessage;
            }
            set
            {
                SetProperty(ref this._confirmnewpassworderrormessage, value);
            }
        }

        /// <summary>
        /// Computed from the three flags, so every code path that changes a flag raises a change
        /// for this property itself.
        /// </summary>
        public bool ChangePasswordButtonIsEnabled
        {
            get
            {
                return isOldPasswordValid && isNewPasswordValid && isConfirmNewPasswordValid;
            }
        }

        /// <summary>
        /// Accepts a password only when it has at least one digit and at least six characters. Each
        /// rule adds one to the count, and both are required. Example: "abc12" has a digit but
        /// length 5, giving count 1 and false; "abc123" reaches 2 and true. Null or empty returns
        /// false at once.
        /// </summary>
        private bool MatchPassword(string password)
        {
            int matchCriteriaCount = 0;
            if (string.IsNullOrEmpty(password))
            {
                return false;
            }

            // ¿Al menos uno d elos caracteres es numérico?
            if (password.ToCharArray().Any(c => Char.IsDigit(c)))
            {
                matchCriteriaCount += 1;
            }

            // ¿Al menos 6 caracteres?
            if (password.Length >= 6)
            {
                matchCriteriaCount += 1;
            }

            if (matchCriteriaCount == 2)
            {
                return true;
            }

            return false;
        }
    }
}
