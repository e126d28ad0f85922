// Stand-in for the Firebase Cloud Messaging binding (Xamarin.Firebase.Messaging / .Iid): the service base
// classes that receive a new token and a push message, and the message itself. No push service is reachable
// here: a test delivers a message by calling the service's callbacks.
using System.Collections.Generic;

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnNewToken(string p0)
        {
        }

        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }
    }

    public class RemoteMessage : Java.Lang.Object
    {
        private readonly Notification notification;

        public RemoteMessage(IDictionary<string, string> data, string title = null, string body = null)
        {
            Data = data ?? new Dictionary<string, string>();
            notification = title == null && body == null ? null : new Notification(title, body);
        }

        public IDictionary<string, string> Data { get; }

        public Notification GetNotification() => notification;

        public class Notification : Java.Lang.Object
        {
            internal Notification(string title, string body)
            {
                Title = title;
                Body = body;
            }

            public string Title { get; }
            public string Body { get; }
        }
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceIdService : Android.App.Service
    {
        public virtual void OnTokenRefresh()
        {
        }
    }
}
