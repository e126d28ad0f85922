/*
 * Handles Firebase Cloud Messaging events for the app. When a new registration token arrives, it
 * is broadcast over Xamarin.Forms MessagingCenter. Each incoming message is logged and then shown
 * as a notification; tapping it relaunches the app with the message data attached.
 * OnMessageReceived passes the body and data map to SendNotification, which copies the data into
 * the launch intent, wraps that intent in a pending intent and posts the notification under a
 * fixed id.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Media;
using Android.Util;
using Firebase.Messaging;

using Infra.FirebaseNotification.Droid;
using Xamarin.Forms;

namespace infra.firebasenotification.droid
{
    [Service(Exported = false), IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        public override void OnNewToken(string token)
        {
            base.OnNewToken(token);

            // Subscribers must register for exactly this message name, misspelling included, with
            // an object sender and a string argument, or they never receive the token.
            MessagingCenter.Send<object, string>(this, "RegisterFirebaseTocken", token);
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            base.OnMessageReceived(message);
            var notification = message.GetNotification();
            var data = message.Data;
            // A data-only message has no notification payload, so body is null, but the
            // notification is still posted with empty text.
            var body = message.GetNotification()?.Body;

            Log.Debug("Firebase", "Message title: " + notification?.Title);
            Log.Debug("Firebase", "Message body: " + notification?.Body);
            foreach (string key in data.Keys)
            {
                if (data.TryGetValue(key, out string value))
                {
                    Log.Debug("Firebase", $"Message key: {key} value = {value}");
                }
            }
            SendNotification(body,message.Data);
        }

        /// <summary>
        /// Shows the message in the app's channel. Tapping it opens the app with the message's data as
        /// extras, which Initializer reads (notify_type, notify_item_id).
        /// </summary>
        void SendNotification(string messageBody, IDictionary<string, string> data)
        {
            var intent = PackageManager.GetLaunchIntentForPackage(PackageName);
            foreach (var item in data)
            {
                intent.PutExtra(item.Key, item.Value);
            }
            // OneShot lets the pending intent fire only once. Immutable stops its intent and
            // extras from being altered when it is sent.
            var pendingIntent = PendingIntent.GetActivity(this, NOTIFICATION_ID, intent, PendingIntentFlags.OneShot | PendingIntentFlags.Immutable);

            var notificationBuilder = new Notification.Builder(this, Initializer.CHANNEL_ID)
                .SetSmallIcon(ApplicationInfo.Icon)
                .SetContentText(messageBody)
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent);

            var notificationManager = (NotificationManager)GetSystemService(NotificationService);
            notificationManager.Notify(NOTIFICATION_ID, notificationBuilder.Build());
        }

        // One notification at a time: a newer message replaces the one shown.
        const int NOTIFICATION_ID = 100;
    }
}
