using Prism.Events;

namespace Infra.Common.Events
{
    /// <summary>
    /// Result of asking for a password-reset code.
    /// </summary>
    public class FogotPasswordEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
