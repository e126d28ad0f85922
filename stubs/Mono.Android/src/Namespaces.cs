// Stand-ins for Android namespaces that the Android code imports but calls nothing from (Mono.Android and the
// Play services binding). Each holds the one type a namespace needs to exist.
namespace Android.Media
{
    public class RingtoneManager : Java.Lang.Object
    {
    }
}

namespace Android.Gms.Common
{
    public class GoogleApiAvailability : Java.Lang.Object
    {
    }
}

namespace Xamarin.Auth.Presenters
{
    public class OAuthLoginPresenter
    {
    }
}
