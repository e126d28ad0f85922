using Prism.Events;

namespace Infra.Common.Events
{
    /// <summary>
    /// Result of setting a new password with the reset code.
    /// </summary>
    public class ResetPasswordEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
