/*
 * A Prism module whose only effect is registering the UpdateVersion page with
 * UpdateVersionViewModel under the navigation key "UpdateVersion"; OnInitialized does nothing.
 */
using Infra.Common.Form.ViewModels;
using Infra.Common.Form.Views;

using Prism.Ioc;
using Prism.Modularity;

namespace Infra.Common.Form
{
    public class CommonModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<UpdateVersion, UpdateVersionViewModel>("UpdateVersion");
        }
    }
}
