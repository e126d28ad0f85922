// Stand-in for the Facebook SDK binding (Xamarin.Facebook): the app id and SDK start-up, and the callback
// manager that takes the login activity's result. No Facebook login runs here, so a callback manager has no
// pending login and passes every result on (returns false).
using Android.Content;

namespace Xamarin.Facebook
{
    public static class FacebookSdk
    {
        public static string ApplicationId { get; set; }

        public static bool IsInitialized { get; private set; }

        public static void SdkInitialize(Context applicationContext)
        {
            IsInitialized = true;
        }
    }

    public interface ICallbackManager
    {
        bool OnActivityResult(int requestCode, int resultCode, Intent data);
    }

    public static class CallbackManagerFactory
    {
        public static ICallbackManager Create() => new CallbackManager();

        private sealed class CallbackManager : ICallbackManager
        {
            public bool OnActivityResult(int requestCode, int resultCode, Intent data) => false;
        }
    }
}
