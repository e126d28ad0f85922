using Prism.Ioc;
using Prism.Modularity;
using GarsaTec.Initialization.Services;

namespace GarsaTec.Initialization
{
    public class InitAppModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
            // Result is discarded; resolving only forces the service to be created.
            containerProvider.Resolve<IInitAppService>();
        }
    }
}
