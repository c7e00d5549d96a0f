using MvvmCross.Plugin.Messenger;

namespace BravoLia.Runner.Commons.ViewModels.Messages
{
    /// <summary>
    /// Published when the signed-in user changes (sign-in, a linked account); the menu and the
    /// settings reload what they show of the user, the profile picture too on a connection event.
    /// The third argument, false at every caller, is read by nothing.
    /// </summary>
    public class UserMessage : MvxMessage
    {
        public UserMessage(object sender, bool connectionEvent, bool disconnectionEvent) : base(sender)
        {
            this.connectionEvent = connectionEvent;
        }

        public bool connectionEvent { get; private set; }
    }
}
