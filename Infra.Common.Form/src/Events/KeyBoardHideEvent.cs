using Prism.Events;

namespace Infra.Common.Events
{
    /// <summary>
    /// The soft keyboard has closed; published with a null payload.
    /// </summary>
    public class KeyBoardHideEvent : PubSubEvent<object>
    {
    }
}
