using MvvmCross.Plugin.Messenger;

namespace BravoLia.Runner.Commons.ViewModels.Messages
{
    /// <summary>
    /// Published when the home page is shown again, so the menu highlights its first entry.
    /// </summary>
    public class BackToHomeMessage : MvxMessage
    {
        public BackToHomeMessage(object sender) : base(sender)
        {
        }
    }
}
