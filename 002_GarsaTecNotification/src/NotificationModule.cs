using GarsaTec.Notification.Services;
using GarsaTec.Notification.Views;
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
    }
}
