/*
 * Contract for checking that the notification service is available, creating a channel, and
 * subscribing to or unsubscribing from arrays of topics, each returning a bool.
 */
namespace BravoLia.Runner.Commons.Abstractions
{
    public interface INotificationManagement
    {
        bool IsNotificationServiceAvailable();

        bool CreateNotificationChannel();

        bool SubscribeToTopics(string[] topics);

        bool UnsubscribeFromTopics(string[] topics);
    }
}
