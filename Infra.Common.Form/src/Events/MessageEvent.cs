using Infra.MessageQueue;
using Prism.Events;

namespace Infra.Common.Events
{
    /// <summary>
    /// A chat message arrived from the message queue.
    /// </summary>
    public class MessageEvent : PubSubEvent<MessageRecord>
    {
    }
}
