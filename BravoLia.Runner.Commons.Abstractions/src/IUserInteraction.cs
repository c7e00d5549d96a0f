using System;
using System.Threading.Tasks;

namespace BravoLia.Runner.Commons.Abstractions
{
	/// <summary>
	/// Every dialog has a callback form and an async form; use one form per dialog, not both.
	/// </summary>
	public interface IUserInteraction
	{
        /// <summary>
        /// Displays a notification message to the user
        /// </summary>
        /// <param name="message">Message to be displayed to the user</param>
        /// <param name="done">Callback when the user dismisses the notification</param>
        /// <param name="title">Title of the notification</param>
        /// <param name="okButton">Text of the ok button</param>
        void Alert(string message, Action done = null, string title = "", string okButton = "OK");

        /// <summary>
        /// Displays a notification message to the user in an async way
        /// </summary>
        /// <param name="message">Message to be displayed to the user</param>
        /// <param name="title">Title of the notification</param>
        /// <param name="okButton">Text of the ok button</param>
        /// <returns>Task async</returns>
        Task AlertAsync(string message, string title = "", string okButton = "OK");

        /// <summary>
        /// Displays a notification message to the user and returns true is choice is OK.
        /// </summary>
        /// <param name="message">Message to be displayed to the user</param>
        /// <param name="answer">Callback when the user dismisses the notification</param>
        /// <param name="title">Title of the notification</param>
        /// <param name="okButton">Text of the ok button</param>
        /// <param name="cancelButton">Text of the cancel button</param>
        void Confirm(string message, Action<bool> answer, string title = null, string okButton = "OK", string cancelButton = "Cancel");

        /// <summary>
        /// Displays a notification message to the user and returns true is choice is OK. In an async way
        /// </summary>
        /// <param name="message">Message to be displayed to the user</param>
        /// <param name="title">Title of the notification</param>
        /// <param name="okButton">Text of the ok button</param>
        /// <param name="cancelButton">Text of the cancel button</param>
        /// <returns>Task bool</returns>
        Task<bool> ConfirmAsync(string message, string title = "", string okButton = "OK", string cancelButton = "Cancel");

        /// <summary>
        /// ConfirmWithNeutral
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="answer">answer</param>
        /// <param name="title">title</param>
        /// <param name="positiveButton">positiveButton</param>
        /// <param name="negativeButton">negativeButton</param>
        /// <param name="neutralButton">neutralButton</param>
        void ConfirmWithNeutral(string message, Action<int> answer, string title,
            string positiveButton, string negativeButton, string neutralButton);

        /// <summary>
        /// ConfirmWithNeutralAsync
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="title">title</param>
        /// <param name="positiveButton">positiveButton</param>
        /// <param name="negativeButton">negativeButton</param>
        /// <param name="neutralButton">neutralButton</param>
        /// <returns></returns>
        Task<int> ConfirmWithNeutralAsync(string message, string title,
            string positiveButton, string negativeButton, string neutralButton);

        /// <summary>
        /// Non-blocking message with no callback; groupId lets related toasts be grouped.
        /// </summary>
        void ToastNotification(string message, string title, string groupId);
	}
}
