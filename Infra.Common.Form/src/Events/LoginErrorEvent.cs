using Prism.Events;

namespace Infra.Common.Events
{
    /// <summary>
    /// Sign-in or start-up failed; the payload is the text shown on the login page.
    /// </summary>
    public class LoginErrorEvent : PubSubEvent<string>
    {
    }
}
