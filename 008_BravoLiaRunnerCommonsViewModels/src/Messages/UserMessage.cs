using MvvmCross.Plugin.Messenger;

namespace BravoLia.Runner.Commons.ViewModels.Messages
{
    /// <summary>
    /// Published when the signed-in user changes (sign-in, a linked account); the menu and the
    /// settings reload what they show of the user, the profile picture too on a connection event.
    /// </summary>
    public class UserMessage : MvxMessage
    {
        public UserMessage(object sender, bool connectionEvent, bool disconnectionEvent) : base(sender)
        {
            this.connectionEvent = connectionEvent;
            this.disconnectionEvent = disconnectionEvent;
        }

        public bool connectionEvent { get; private set; }

        public bool disconnectionEvent { get; private set; }
    }
}
