/*
 * Declares an Android service that receives the Firebase instance-ID token-refresh event, but its
 * refresh handler does nothing with the token.
 */
using Android.App;

namespace infra.firebasenotification.droid
{
    [Service(Exported = false), IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class MyFirebaseIIDService : Firebase.Iid.FirebaseInstanceIdService
    {
        public override void OnTokenRefresh()
        {
        }

        void SendRegistrationToServer(string token)
        {
        }
    }
}
