/*
 * Registers the authentication services and pages with the Prism container, then resolves the
 * authentication service once the module is initialized. Prism calls RegisterTypes before
 * OnInitialized, so the registrations below exist by the time the service is resolved.
 */
using GarsaTec.Authentication.Services;
using GarsaTec.Authentication.ViewModels;
using GarsaTec.Authentication.Views;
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

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // One session for the whole app: the service subscribes in its constructor. Its
            // IDataService is the initialization module's DataService.
            containerRegistry.RegisterSingleton<IAuthenticationService, AuthenticationService>();
            // A singleton like the service above, so every consumer gets the same instance.
            containerRegistry.RegisterSingleton<IExternalLoginProvider, ExternalLoginProvider>();

            // Each page is tied to its view model under a string key, so navigating to "Login"
            // builds a Login page with a LoginViewModel.
            containerRegistry.RegisterForNavigation<Login, LoginViewModel>("Login");
            containerRegistry.RegisterForNavigation<Register, RegisterViewModel>("Register");
            containerRegistry.RegisterForNavigation<ConfirmRegisterMember, ConfirmRegisterMemberViewModel>("ConfirmRegisterMember");
            containerRegistry.RegisterForNavigation<ForgotPassword, ForgotPasswordViewModel>("ForgotPassword");
            containerRegistry.RegisterForNavigation<ChangePassword, ChangePasswordViewModel>("ChangePassword");
            containerRegistry.RegisterForNavigation<ProfilePage, ProfilePageViewModel>("ProfilePage");
            // The keys are literals, so renaming a page class leaves its navigation key unchanged.
            containerRegistry.RegisterForNavigation<OAuthLoginPage, OAuthLoginPageViewModel>("OAuthLoginPage");
        }
    }
}
