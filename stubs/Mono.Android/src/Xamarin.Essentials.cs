// Stand-in for the Android part of Xamarin.Essentials (its Platform class, which the served netstandard
// assembly lacks): the activity's permission results. No Essentials permission request is ever pending
// here (the served netstandard Essentials cannot start one), so a result has nobody to complete.
using Android.Content.PM;
using Android.Runtime;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }
    }
}
