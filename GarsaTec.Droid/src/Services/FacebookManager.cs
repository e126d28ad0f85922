/*
 * Creates a Facebook SDK callback manager with each instance and exposes it as a public field for
 * login results.
 */
using Infra.Common.Droid.Services;
using Xamarin.Facebook;
using Xamarin.Forms;

[assembly: Dependency(typeof(FacebookManager))]
namespace Infra.Common.Droid.Services
{
    public class FacebookManager : IFacebookManager
    {
        // Read by MainActivity.OnActivityResult.
        public ICallbackManager _callbackManager = CallbackManagerFactory.Create();
    }
}
