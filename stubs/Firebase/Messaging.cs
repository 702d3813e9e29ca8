// Stands in for Firebase Cloud Messaging: the messaging service base, RemoteMessage with its Data, topics; a host delivers the messages.
using System.Collections.Generic;

namespace Firebase.Messaging
{
    public class RemoteMessage(IDictionary<string, string> data) : Java.Lang.Object
    {
        public IDictionary<string, string> Data { get; } = new Dictionary<string, string>(data ?? new Dictionary<string, string>());
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnNewToken(string token) { }

        public virtual void OnMessageReceived(RemoteMessage message) { }
    }

    public class FirebaseMessaging : Java.Lang.Object
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        public HashSet<string> Topics { get; } = new HashSet<string>();

        public void SubscribeToTopic(string topic)
        {
            lock (Topics) Topics.Add(topic);
        }
    }
}
