using Prism.Events;

namespace Infra.Common.Events
{
    /// <summary>
    /// Sign the current user out and clear the session data.
    /// </summary>
    public class DoLogout : PubSubEvent<bool>
    {
    }
}
