namespace Infra.MessageQueue
{
    /// <summary>
    /// One message received from the chat message queue; passed on unchanged through MessageEvent.
    /// </summary>
    public class MessageRecord
    {
    }
}
