// Stand-in for Android.App (Mono.Android): the activity with the callbacks that Android's system calls, the
// manifest attributes, services, notifications (the notification manager puts each one on the headless
// screen as "NOTIFY: <title> | <text>" and keeps it until it is cancelled; its PendingIntent, when sent as
// by a tap, brings its intent to the running activity's OnNewIntent) and the activities other apps answer
// for a result (the camera and the gallery, see HeadlessMedia). A device's system calls an activity's
// lifecycle through hidden methods; here the Perform* methods are that entry, for the host that plays the
// system.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool Exported { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }

    public class Activity : Context
    {
        private Intent intent = new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher);
        private SynchronizationContext uiThread;

        /// <summary>The activity the system has created and not yet destroyed (the app has one).</summary>
        internal static Activity Running { get; private set; }

        /// <summary>The intent that started the activity (by default the launcher's).</summary>
        public Intent Intent
        {
            get => intent;
            set => intent = value;
        }

        public Android.Views.Window Window { get; } = new Android.Views.Window();

        public bool IsFinishing { get; private set; }

        // No view has focus on a screen without views.
        public virtual Android.Views.View CurrentFocus => null;

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public virtual void OnTrimMemory([GeneratedEnum] TrimMemory level)
        {
        }

        // No view takes the touch.
        public virtual bool DispatchTouchEvent(Android.Views.MotionEvent ev) => false;

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void Finish()
        {
            IsFinishing = true;
        }

        /// <summary>Runs the action on the thread that created the activity (the main thread).</summary>
        public void RunOnUiThread(Action action)
        {
            if (uiThread == null || SynchronizationContext.Current == uiThread)
            {
                action();
            }
            else
            {
                uiThread.Post(_ => action(), null);
            }
        }

        /// <summary>
        /// Starts the app that handles the intent; its answer comes back later through OnActivityResult on
        /// the main thread.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            var (result, data) = HeadlessMedia.Answer(intent);
            RunOnUiThread(() => OnActivityResult(requestCode, result, data));
        }

        // The system's side.
        public void PerformCreate(Bundle savedInstanceState)
        {
            uiThread = SynchronizationContext.Current;
            Running = this;
            OnCreate(savedInstanceState);
        }

        public void PerformStart() => OnStart();
        public void PerformResume() => OnResume();
        public void PerformPause() => OnPause();
        public void PerformStop() => OnStop();

        public void PerformDestroy()
        {
            OnDestroy();
            if (Running == this)
            {
                Running = null;
            }
        }

        public void PerformNewIntent(Intent intent) => OnNewIntent(intent);
        public void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    public class Service : Context
    {
    }

    public class Application : Context
    {
        /// <summary>The installed app's context.</summary>
        public static Context Context { get; } = new Application();
    }

    public enum NotificationImportance
    {
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        Immutable = 0x4000000,
        UpdateCurrent = 0x8000000,
        OneShot = 0x40000000,
    }

    /// <summary>An intent that the system sends later on the app's behalf (when a notification is tapped).</summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        private readonly Intent intent;

        private PendingIntent(Intent intent)
        {
            this.intent = intent;
        }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent);

        /// <summary>Brings the intent to the running activity (a single-task activity gets it in OnNewIntent).</summary>
        public void Send()
        {
            var activity = Activity.Running;
            activity?.RunOnUiThread(() => activity.PerformNewIntent(intent));
        }
    }

    public class Notification : Java.Lang.Object
    {
        internal string ChannelId { get; private set; }
        internal string Title { get; private set; }
        internal string Text { get; private set; }
        public PendingIntent ContentIntent { get; private set; }

        public class Builder : Java.Lang.Object
        {
            private readonly Notification notification = new Notification();

            public Builder(Context context, string channelId)
            {
                notification.ChannelId = channelId;
            }

            public Builder SetSmallIcon(int icon) => this;

            public Builder SetAutoCancel(bool autoCancel) => this;

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.Text = text;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            public Notification Build() => notification;
        }
    }

    public class NotificationManager : Java.Lang.Object
    {
        private readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();
        private readonly Dictionary<int, Notification> active = new Dictionary<int, Notification>();

        // Creating a channel that exists already keeps the first one, as Android does.
        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (channels)
            {
                channels.TryAdd(channel.Id, channel);
            }
        }

        public NotificationChannel GetNotificationChannel(string channelId)
        {
            lock (channels)
            {
                return channels.TryGetValue(channelId, out var channel) ? channel : null;
            }
        }

        /// <summary>Shows the notification; one with the same id replaces the earlier one.</summary>
        public void Notify(int id, Notification notification)
        {
            lock (channels)
            {
                active[id] = notification;
            }
            HeadlessScreen.Show("NOTIFY: " + string.Join(" | ", new[] { notification.Title, notification.Text }.Where(t => !string.IsNullOrEmpty(t))));
        }

        public void Cancel(int id)
        {
            lock (channels)
            {
                active.Remove(id);
            }
        }

        public Android.Service.Notification.StatusBarNotification[] GetActiveNotifications()
        {
            lock (channels)
            {
                return active.Select(n => new Android.Service.Notification.StatusBarNotification(n.Key, n.Value)).ToArray();
            }
        }
    }
}

namespace Android.Service.Notification
{
    public class StatusBarNotification : Java.Lang.Object
    {
        public StatusBarNotification(int id, Android.App.Notification notification)
        {
            Id = id;
            Notification = notification;
        }

        public int Id { get; }
        public Android.App.Notification Notification { get; }
    }
}
