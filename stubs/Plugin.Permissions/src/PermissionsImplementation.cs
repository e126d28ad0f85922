// Stand-in for Plugin.Permissions (Android): the activity hands it permission results so that its pending
// requests complete. Nothing in the app asks this plugin for a permission, so no request is ever pending and
// a result has nobody to complete.
using Android.Content.PM;

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
