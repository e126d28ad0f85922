using Prism.Events;

namespace Infra.Common.Events
{
    /// <summary>
    /// The soft keyboard has opened; published with a null payload.
    /// </summary>
    public class KeyBoardShowEvent : PubSubEvent<object>
    {
    }
}
