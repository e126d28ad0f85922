namespace GarsaTec.Notification.Services
{
    /// <summary>
    /// Turns a tapped push notification into the app's NotificationClickEvent.
    /// </summary>
    public interface INotificationService
    {
    }
}
