using Prism.Events;

namespace Infra.Common.Events
{
    /// <summary>
    /// A server call failed in a way the user should be told about.
    /// </summary>
    public class ErrorMessageEvent : PubSubEvent<AppEventData>
    {
    }
}
