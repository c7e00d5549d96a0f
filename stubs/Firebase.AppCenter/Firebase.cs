// Stand-in for Firebase Analytics, Messaging and Instance ID (Xamarin.Firebase.*): nothing is sent; the analytics
// keep the events and user id, the messaging keeps the subscribed topics, and there is no instance token.
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Firebase.Analytics
{
    public class FirebaseAnalytics : Java.Lang.Object
    {
        private static readonly FirebaseAnalytics Instance = new FirebaseAnalytics();

        public static FirebaseAnalytics GetInstance(Context context) => Instance;

        public List<(string Name, Bundle Parameters)> Events { get; } = new List<(string, Bundle)>();
        public string UserId { get; private set; }

        public void LogEvent(string name, Bundle parameters) => Events.Add((name, parameters));
        public void SetUserId(string id) { UserId = id; }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessaging : Java.Lang.Object
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        public HashSet<string> Topics { get; } = new HashSet<string>();

        public void SubscribeToTopic(string topic) => Topics.Add(topic);
        public void UnsubscribeFromTopic(string topic) => Topics.Remove(topic);
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        public string Token => null;
    }

    public class FirebaseInstanceIdService : Android.App.Service
    {
        public virtual void OnTokenRefresh() { }
    }
}
