namespace BravoLia.Commons.Models
{
    /// <summary>
    /// Request body for a password change; it carries the old password plus the new one twice, and
    /// this type does no checking that the two new values match.
    /// </summary>
    public class ChangePassword
    {
        /// <summary>
        /// Old Password
        /// </summary>
        public string OldPassword { get; set; }
        /// <summary>
        /// New Password
        /// </summary>
        public string NewPassword { get; set; }
        /// <summary>
        /// Confirmation Password
        /// </summary>
        public string ConfirmPassword { get; set; }

    }

}
