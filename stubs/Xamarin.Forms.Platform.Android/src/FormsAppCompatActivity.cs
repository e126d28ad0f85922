// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: the activity that hosts a Forms
// Application. It maps the Android lifecycle onto the app (first OnStart: SendStart, OnPause: SendSleep,
// OnResume after a pause: SendResume), gives the back button to the page on screen first, and when the
// activity finishes it pauses, stops and destroys itself and ends the main thread (the app has quit).
using Android.App;
using Android.Content;
using Android.OS;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        // Status-bar height in pixels; the app may zero it by reflection. Nothing is drawn under it here.
        private int statusBarHeight = -1;
        private Application application;
        private bool started;
        private bool paused;

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            this.application = application ?? throw new System.ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            HeadlessPlatform.Attach(application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!started)
            {
                started = true;
                application?.SendStart();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            HeadlessPlatform.SetVisible(true);
            if (paused)
            {
                paused = false;
                application?.SendResume();
            }
        }

        protected override void OnPause()
        {
            paused = true;
            HeadlessPlatform.SetVisible(false);
            application?.SendSleep();
            base.OnPause();
        }

        protected override void OnDestroy()
        {
            HeadlessPlatform.Detach();
            base.OnDestroy();
        }

        public override void OnBackPressed()
        {
            var page = application?.MainPage;
            if (page != null)
            {
                var modals = page.Navigation.ModalStack;
                if (modals.Count > 0)
                {
                    page = modals[modals.Count - 1];
                }
                if (page.SendBackButtonPressed())
                {
                    return;
                }
            }
            base.OnBackPressed();
        }

        public override void Finish()
        {
            if (IsFinishing)
            {
                return;
            }
            base.Finish();
            MainThread.Post(() =>
            {
                if (!paused)
                {
                    PerformPause();
                }
                PerformStop();
                PerformDestroy();
                MainThread.Stop();
            });
        }
    }
}
