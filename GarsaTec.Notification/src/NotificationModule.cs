/*
 * Registers the notification service with the Prism container as one shared instance, then
 * resolves it when the module initializes.
 */
using GarsaTec.Notification.Services;
using Prism.Ioc;
using Prism.Modularity;

namespace GarsaTec.Notification
{
    public class NotificationModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
            // Resolving creates the service so it starts handling notifications.
            containerProvider.Resolve<INotificationService>();
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Singleton, so every later resolve gets the instance created in OnInitialized.
            containerRegistry.RegisterSingleton<INotificationService, NotificationService>();
        }
    }
}
