/*
 * Contract with a single method that passes a message string to an external app.
 */
namespace BravoLia.Runner.Commons.Abstractions
{
    public interface ILaunchExternalApp
    {
        void WhatsappSendMessage(string message);
    }
}
