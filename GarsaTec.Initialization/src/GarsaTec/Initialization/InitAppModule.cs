/*
 * Prism module that registers singleton services and the AccountDetail view for navigation, then
 * resolves the init service once the container is ready.
 */
using Prism.Ioc;
using Prism.Modularity;
using GarsaTec.Initialization.Services;
using GarsaTec.Initialization.ViewModels;
using GarsaTec.Initialization.Views;

namespace GarsaTec.Initialization
{
    public class InitAppModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
            // The result is discarded because resolving the service makes the container construct
            // it, which is where it subscribes.
            containerProvider.Resolve<IInitAppService>();
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // One instance: the module and App resolve it, and it subscribes in its constructor.
            containerRegistry.RegisterSingleton<IInitAppService, InitAppService>();
            containerRegistry.RegisterSingleton<IDataService, DataService>();
            // DataService also fills the authentication namespace's IDataService contract.
            containerRegistry.RegisterSingleton<GarsaTec.Authentication.Services.IDataService, DataService>();
            containerRegistry.RegisterSingleton<IStaffProfileService, StaffProfileService>();
            // Navigation requests reach this view by the key "AccountDetail".
            containerRegistry.RegisterForNavigation<AccountDetail, AccountDetailViewModel>("AccountDetail");
        }
    }
}
