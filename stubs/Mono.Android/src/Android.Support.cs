// Stand-in for the Android support library binding (Xamarin.Android.Support.v7.AppCompat): the app-wide
// vector-drawable switch.
namespace Android.Support.V7.App
{
    public static class AppCompatDelegate
    {
        public static bool CompatVectorFromResourcesEnabled { get; set; }
    }
}
