using Prism.Events;

namespace Infra.Common.Events
{
    /// <summary>
    /// A new session has signed in; the app loads the user's data.
    /// </summary>
    public class Start_InitApp : PubSubEvent
    {
    }
}
