using Prism.Events;

namespace Infra.Common.Events
{
    /// <summary>
    /// The server environment changed; cached server data must be dropped.
    /// </summary>
    public class SwitchModeDevEvent : PubSubEvent
    {
    }
}
