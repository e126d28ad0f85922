using Prism.Events;

namespace Infra.Common.Events
{
    /// <summary>
    /// Cached data or the sign-in state changed; pages reload what they show.
    /// </summary>
    public class RefreshDataEvent : PubSubEvent
    {
    }
}
