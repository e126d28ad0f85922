// Stand-in for Xamarin.Auth (Android): the presenter start-up and the look of the Custom Tabs browser that
// the social sign-in opens. The settings are kept as set; no browser exists here.
using Android.App;
using Android.OS;

namespace Xamarin.Auth
{
    public static class CustomTabsConfiguration
    {
        public static string CustomTabsClosingMessage { get; set; }
        public static string ActionLabel { get; set; }
        public static string MenuItemTitle { get; set; }
        public static bool AreAnimationsUsed { get; set; }
        public static bool IsShowTitleUsed { get; set; }
        public static bool IsUrlBarHidingUsed { get; set; }
        public static bool IsCloseButtonIconUsed { get; set; }
        public static bool IsActionButtonUsed { get; set; }
        public static bool IsActionBarToolbarIconUsed { get; set; }
        public static bool IsDefaultShareMenuItemUsed { get; set; }
    }
}

namespace Xamarin.Auth.Presenters.XamarinAndroid
{
    public static class AuthenticationConfiguration
    {
        public static Activity Activity { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            Activity = activity;
        }
    }
}
