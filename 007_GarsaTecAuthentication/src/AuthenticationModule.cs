using GarsaTec.Authentication.Services;
using Prism.Ioc;
using Prism.Modularity;
using Xamarin.Forms;

namespace GarsaTec.Authentication
{
    public partial class AuthenticationModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
            // Result is discarded; resolving here builds the service before first sign-in.
            containerProvider.Resolve<IAuthenticationService>();
        }
    }
}
