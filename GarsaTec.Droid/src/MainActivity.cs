/*
 * Hosts the Xamarin.Forms app as its Android activity. OnCreate prepares the window, status bar,
 * Facebook SDK and Forms before loading App, and finally hands the launch intent to
 * OnNewIntentEvent subscribers. Later intents, activity results and permission results are passed
 * on to subscribers and libraries. Back presses go first to popups, then to the view-models of two
 * train pages when one of them is the top modal, and otherwise through a double-press exit guard.
 * While a RoundBorderEntry or RoundBorderEditor with KeepKeyboardShow is focused, touch dispatch
 * runs with CurrentFocus reporting null.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Infra.Common.Config;
using Infra.Common.Droid.Services;
using Infra.Common.Form;
using Infra.Common.Form.Controls;
using Infra.Common.Form.Helpers;
using Infra.Common.Form.Services;
using Infra.Common.ModelEntity;
using Infra.Common.Utils;
using Infra.FirebaseNotification.Droid;
using Infra.PhotoCamera.Droid;
using GarsaTec.TimVe.ViewModels;
using Prism;
using Prism.Ioc;
using System;
using Xamarin.Auth;
using Xamarin.Auth.Presenters;
using Xamarin.Auth.Presenters.XamarinAndroid;
using Xamarin.Essentials;
using Xamarin.Facebook;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Application = Xamarin.Forms.Application;
using Color = Android.Graphics.Color;
using Configuration = Infra.Common.Config.Configuration;

namespace GarsaTec.Droid
{
    /// <summary>
    /// Opening an http link on either host starts this activity; with LaunchMode.SingleTask a
    /// running instance gets the link through OnNewIntent instead.
    /// </summary>
    [IntentFilter(new[] { Android.Content.Intent.ActionView }
      , Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable }
      , DataScheme = "http"
      , DataHost = "signin-a.example"
      )]
    [IntentFilter(new[] { Android.Content.Intent.ActionView }
      , Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable }
      , DataScheme = "http"
      , DataHost = "dev.signin-b.example"
      )]
    [Activity(Label = "GarsaTec"
        , Icon = "@drawable/icon"
        , Theme = "@style/MainTheme"
        , MainLauncher = true
        , Exported = true
        , ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.KeyboardHidden
        , ScreenOrientation = ScreenOrientation.Portrait
        , LaunchMode = LaunchMode.SingleTask)]
    public class MainActivity : FormsAppCompatActivity, INotifyActivity, ICameraActivity
    {
        // Set in OnCreate to the activity that ran it last; null before any OnCreate.
        internal static MainActivity Instance { get; private set; }
        // Raised with the launch intent at the end of OnCreate and with each later intent from
        // OnNewIntent.
        public event EventHandler<Intent> OnNewIntentEvent;
        public event EventHandler<ActivityResultEventArgument> OnActivityResultEvent;

        // Time in milliseconds of the last back press that showed the exit toast; it starts at 0,
        // so the first press on the tab page always shows the toast.
        private long lastPress;

        [Obsolete]
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Converts pixels to density-independent units, e.g. 1920 px at density 3.0 gives 640.
            App.ScreenHeight = (int)(Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density);
            App.ScreenWidth = (int)(Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density);

            Instance = this;

            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            // Reflection sets the base class's private status bar height to 0, trying two possible
            // field names; if neither exists, field stays null and the ?. call skips the write.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                var field = typeof(FormsAppCompatActivity).GetField("statusBarHeight", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                if (field == null)
                {
                    field = typeof(FormsAppCompatActivity).GetField("_statusBarHeight", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                }
                field?.SetValue(this, 0);
                Window.SetStatusBarColor(Color.Rgb(47, 164, 231));
            }

            // This line and the window flag are set before base.OnCreate, as are the tab and
            // toolbar layouts, which FormsAppCompatActivity reads when it is created.
            AppCompatDelegate.CompatVectorFromResourcesEnabled = true;

            Window.AddFlags(WindowManagerFlags.TurnScreenOn);

            base.OnCreate(savedInstanceState);

            // The application id is assigned before SdkInitialize so the SDK starts with it.
            FacebookSdk.ApplicationId = Configuration.FacebookClientId;
            FacebookSdk.SdkInitialize(this);

            Rg.Plugins.Popup.Popup.Init(this, savedInstanceState);
            // Forms flags take effect only when set before Forms.Init.
            Forms.SetFlags("UseLegacyRenderers");
            Forms.SetFlags("FastRenderers_Experimental");
            // The initializer is built from this activity and handed to App when it is loaded
            // below.
            var init = new AndroidInitializer(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);
            AuthenticationConfiguration.Init(this, savedInstanceState);
            // Options for the custom tabs that Xamarin.Auth opens for sign-in: animations on,
            // title, URL bar hiding, close icon, action button and share item off.
            CustomTabsConfiguration.CustomTabsClosingMessage = null;
            CustomTabsConfiguration.ActionLabel = null;
            CustomTabsConfiguration.MenuItemTitle = null;
            CustomTabsConfiguration.AreAnimationsUsed = true;
            CustomTabsConfiguration.IsShowTitleUsed = false;
            CustomTabsConfiguration.IsUrlBarHidingUsed = false;
            CustomTabsConfiguration.IsCloseButtonIconUsed = false;
            CustomTabsConfiguration.IsActionButtonUsed = false;
            CustomTabsConfiguration.IsActionBarToolbarIconUsed = false;
            CustomTabsConfiguration.IsDefaultShareMenuItemUsed = false;
            // Runs after every library above is initialised, so App can use them while it is
            // built.
            LoadApplication(new App(init));

            // The window resizes when the soft keyboard opens, keeping inputs visible.
            Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);

            // Invoked after LoadApplication so handlers attached while App was built receive the
            // launch intent.
            OnNewIntentEvent?.Invoke(this, this.Intent);
        }
        public override void OnBackPressed()
        {
            // An open popup is not on the modal stack: it takes the press first.
            if (Rg.Plugins.Popup.Popup.SendBackPressed())
            {
                return;
            }
            // Only a MainTabPage root gets modal handling and the exit guard; any other root goes
            // straight to the default back action.
            if (Application.Current.MainPage is GarsaTec.Views.MainTabPage mainPage)
            {
                if (mainPage.CurrentPage.Navigation.ModalStack.Count != 0)
                {
                    try
                    {
                        // The top modal is the last in the stack. The two train pages close
                        // through their view-model's GoBackCommand; if BindingContext is not the
                        // expected type, `as` gives null, the call throws, and the catch falls
                        // back to the default back action.
                        var modalPopup = mainPage.CurrentPage.Navigation.ModalStack[mainPage.CurrentPage.Navigation.ModalStack.Count - 1];
                        if (modalPopup != null)
                        {
                            if (modalPopup is GarsaTec.TimVe.Views.ChiTietTau)
                            {
                                (modalPopup.BindingContext as ChiTietTauPageViewModel).GoBackCommand.Execute();
                            }
                            else if (modalPopup is GarsaTec.TimVe.Views.DanhSachTau)
                            {
                                (modalPopup.BindingContext as DanhSachTauPageViewModel).GoBackCommand.Execute();
                            }
                            else
                            {
                                base.OnBackPressed();
                            }
                        }
                        else
                        {
                            base.OnBackPressed();
                        }
                    }
                    catch (Exception)
                    {
                        base.OnBackPressed();
                    }
                    return;
                }
                // With a 5000 ms window: a press at 10000 shows the toast and stores 10000; a
                // press at 13000 (difference 3000) leaves the app; a press at 16000 instead
                // (difference 6000) shows the toast again.
                var currentTime = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
                if (currentTime - lastPress > 5000)
                {
                    Toast.MakeText(this, TranslateExtension.GetStringTransplated("Press_back_again_to_exit_app"), ToastLength.Short).Show();
                    lastPress = currentTime;
                }
                else
                {
                    base.OnBackPressed();
                }
            }
            else
            {
                base.OnBackPressed();
            }
        }

        protected override void OnNewIntent(Intent intent)
        {
            // Subscribers see the intent before the base activity handles it.
            OnNewIntentEvent?.Invoke(this, intent);
            base.OnNewIntent(intent);
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Xamarin.Essentials and Plugin.Permissions each receive the result, so their pending
            // permission requests can complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Android.Content.Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Photos taken or picked for the camera library come back as activity results.
            OnActivityResultEvent?.Invoke(this, new ActivityResultEventArgument(requestCode, resultCode, data));

            // The Facebook callback manager receives every result; the cast expects the registered
            // IFacebookManager to be FacebookManager.
            var facebookManager = Xamarin.Forms.DependencyService.Get<IFacebookManager>();
            if (facebookManager != null)
            {
                (facebookManager as FacebookManager)._callbackManager.OnActivityResult(requestCode, (int)resultCode, data);
            }
        }

        // Only forwards to the base class.
        public override void OnTrimMemory([GeneratedEnum] TrimMemory level)
        {
            base.OnTrimMemory(level);
        }

        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            // For an entry or editor with KeepKeyboardShow, the flag is set only for the duration
            // of the base dispatch, so any CurrentFocus read during it returns null; the flag is
            // cleared before the result is returned.
            if (FocusControl.FocusedObject is RoundBorderEntry)
            {
                if ((FocusControl.FocusedObject as RoundBorderEntry).KeepKeyboardShow)
                {
                    _lieAboutCurrentFocus = true;
                    bool rv = base.DispatchTouchEvent(ev);
                    _lieAboutCurrentFocus = false;
                    return rv;
                }
                else
                {
                    return base.DispatchTouchEvent(ev);
                }
            }
            else if (FocusControl.FocusedObject is RoundBorderEditor)
            {
                if ((FocusControl.FocusedObject as RoundBorderEditor).KeepKeyboardShow)
                {
                    _lieAboutCurrentFocus = true;
                    bool rv = base.DispatchTouchEvent(ev);
                    _lieAboutCurrentFocus = false;
                    return rv;
                }
                else
                {
                    return base.DispatchTouchEvent(ev);
                }
            }
            else
            {
                return base.DispatchTouchEvent(ev);
            }
        }

        // True only while DispatchTouchEvent is running the base dispatch for a keyboard-keeping
        // control.
        bool _lieAboutCurrentFocus = false;
        // Each read writes a debug log line noting whether focus was hidden.
        public override Android.Views.View CurrentFocus
        {
            get
            {
                if (_lieAboutCurrentFocus)
                {
                    Log.WriteLine(LogPriority.Debug, "TEST2", "cancel focus");
                    return null;
                }
                else
                {
                    Log.WriteLine(LogPriority.Debug, "TEST2", "continue focus");
                    return base.CurrentFocus;
                }
            }
        }
    }
}
