/*
 * Registers CommonDataService as a single shared ICommonDataService, so every resolver gets the
 * same in-memory lists and save timer.
 */
using GarsaTec.Common.Services;
using Prism.Ioc;
using Prism.Modularity;

namespace GarsaTec.Common
{
    public class CommonModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<ICommonDataService, CommonDataService>();
        }
    }
}
