using Infra.Common.Events;
using Infra.Common.Form.Models;
using Prism.Events;
using Xamarin.Forms;

namespace GarsaTec.Notification.Services
{
    public class NotificationService : INotificationService
    {
        private readonly IEventAggregator _eventAggregator;

        public NotificationService(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            // The Android side sends this when the user opens the app from a notification; the
            // item id travels as the message data only when the notification carried one.
            MessagingCenter.Subscribe<object, FirebaseNotificationData>(this, "FirebaseMsgClick", (sender, data) =>
            {
                _eventAggregator.GetEvent<NotificationClickEvent>().Publish(new BackGrndMsg(data.Notify_Type, null, data.Has_Notify_Item_ID ? (object)data.Notify_Item_ID : null));
            });
        }
    }
}
