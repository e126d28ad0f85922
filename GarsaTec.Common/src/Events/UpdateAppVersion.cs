using Prism.Events;

namespace GarsaTec.Common.Events
{
    /// <summary>
    /// The result of the app version check made at start.
    /// </summary>
    public class UpdateAppVersion : PubSubEvent<bool>
    {
    }
}
