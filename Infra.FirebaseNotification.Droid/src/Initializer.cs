/*
 * Sets up Firebase notification handling for an Android activity by creating a notification
 * channel on Android 8.0 and later and subscribing to the activity's new-intent event. When the
 * activity raises that event, the intent's extras are copied into a FirebaseNotificationData,
 * which is published through Xamarin.Forms MessagingCenter under "FirebaseMsgClick". InitService
 * must be given an activity that implements INotifyActivity, since that interface supplies the
 * event.
 */
using System;
using System.Text;

using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.OS;
using Android.Util;

using Xamarin.Forms;
using Infra.Common.Form.Models;
using Infra.FirebaseNotification.Droid;

namespace Infra.FirebaseNotification.Droid
{
    public static class Initializer
    {
        internal static readonly string CHANNEL_ID = "com.tls.logistic.ufleet.driver";

        public static void InitService(Activity activity)
        {
            //Notification callback if app is in the background
            INotifyActivity notifyActivity = activity as INotifyActivity;

            IsPlayServicesAvailable(activity);

            //Create notification channel
            CreateNotificationChannel(activity);

            //Register notification callback
            notifyActivity.OnNewIntentEvent += OnNewIntent;
        }

        public static bool IsPlayServicesAvailable(Activity activity)
        {
            // Returns true without checking anything.
            return true;
        }

        static void CreateNotificationChannel(Activity activity)
        {
            // Notification channels exist only from API 26 (Oreo), so older devices skip channel
            // creation.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }

            NotificationChannel channel = new NotificationChannel(CHANNEL_ID,
                    "DriverApp Notifications", NotificationImportance.Default)
            {
                Description = "Firebase Cloud Messages appear in this channel"
            };

            NotificationManager notificationManager =
                    (NotificationManager)activity.GetSystemService(Android.Content.Context.NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }

        //Handle notification when app is in background
        static void OnNewIntent(object sender, Intent intent)
        {
            Activity activity = (Activity)sender;

            FirebaseNotificationData data = new FirebaseNotificationData();
            // Stays false unless an "notify_item_id" extra parses as an int.
            data.Has_Notify_Item_ID = false;
            Log.Debug("Firebase", "OnNewIntent");
            if (intent.Extras != null)
            {
                Log.Debug("Firebase", "OnNewIntent Intent extra not null");
                foreach (var key in intent.Extras.KeySet())
                {

                    var value = intent.Extras.GetString(key);
                    Log.Debug("Firebase", "OnNewIntent: key =" + key + " value=" + value);
                    if (key == "notify_type")
                    {
                        data.Notify_Type = value;
                    }
                    else if (key == "notify_item_id")
                    {
                        // TryParse sets the flag and the ID together: "42" gives true and 42,
                        // while "abc" gives false and 0.
                        data.Has_Notify_Item_ID = int.TryParse(value, out data.Notify_Item_ID);
                    }

                }
                // Only intents that carry extras publish a message.
                MessagingCenter.Send(sender, "FirebaseMsgClick", data);
            }
        }
    }
    public interface INotifyActivity
    {
        event EventHandler<Intent> OnNewIntentEvent;
    }

}
