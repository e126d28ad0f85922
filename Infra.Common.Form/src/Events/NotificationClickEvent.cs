using Prism.Events;

namespace Infra.Common.Events
{
    /// <summary>
    /// The user tapped a push notification: Code is the notification type, Data the item id.
    /// </summary>
    public class NotificationClickEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
