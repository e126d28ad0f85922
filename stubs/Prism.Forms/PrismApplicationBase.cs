// Stand-in for the Prism.Forms package: the application base that builds the container, runs the modules and navigates.
using System.Linq;
using Prism.AppModel;
using Prism.Common;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    public abstract class PrismApplicationBase : Application
    {
        // Start-up runs inside the constructor: base services, the platform's and the app's
        // registrations, the modules (every RegisterTypes before any OnInitialized), then OnInitialized.
        protected PrismApplicationBase(IPlatformInitializer platformInitializer)
        {
            var container = CreateContainerExtension();
            ContainerExtension = container;
            Container = container;
            RegisterRequiredTypes(container);
            // A modal page that the system's back button closes hears what GoBackAsync would say.
            ModalPopped += (sender, e) =>
            {
                if (!PageNavigationService.Popping)
                    PageNavigationService.OnPopped(e.Modal, PageUtilities.GetTopPage(this));
            };
            platformInitializer?.RegisterTypes(container);
            RegisterTypes(container);

            var catalog = new ModuleCatalog();
            container.RegisterInstance<IModuleCatalog>(catalog);
            ConfigureModuleCatalog(catalog);
            var modules = catalog.Modules.Select(type => (IModule)container.Resolve(type)).ToList();
            foreach (var module in modules)
                module.RegisterTypes(container);
            foreach (var module in modules)
                module.OnInitialized(container);

            OnInitialized();
        }

        protected IContainerProvider Container { get; }

        // The application's own navigation service: it is bound to no page and works on the page on top.
        protected INavigationService NavigationService { get; set; }

        internal IContainerExtension ContainerExtension { get; }

        protected abstract IContainerExtension CreateContainerExtension();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();

        protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
        }

        void RegisterRequiredTypes(IContainerExtension container)
        {
            container.RegisterInstance<IContainerExtension>(container);
            container.RegisterInstance<IContainerProvider>(container);
            container.RegisterInstance<IContainerRegistry>(container);
            container.RegisterInstance<Application>(this);
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            container.RegisterInstance<IPageDialogService>(new PageDialogService(this));
            NavigationService = new PageNavigationService(container, this, null);
            container.RegisterInstance<INavigationService>(NavigationService);
        }

        protected override void OnSleep()
        {
            base.OnSleep();
            PageUtilities.Invoke<IApplicationLifecycleAware>(PageUtilities.DisplayedPages(PageUtilities.GetTopPage(this)), aware => aware.OnSleep());
        }

        protected override void OnResume()
        {
            base.OnResume();
            PageUtilities.Invoke<IApplicationLifecycleAware>(PageUtilities.DisplayedPages(PageUtilities.GetTopPage(this)), aware => aware.OnResume());
        }
    }
}
