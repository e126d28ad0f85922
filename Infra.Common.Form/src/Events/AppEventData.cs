namespace Infra.Common.Events
{
    /// <summary>
    /// Payload of ErrorMessageEvent: Action identifies what failed (the HTTP status, or 0 when no
    /// answer came), Message is the text shown to the user.
    /// </summary>
    public class AppEventData
    {
        public int Action { get; set; }
        public string Message { get; set; }
    }
}
