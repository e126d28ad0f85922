using Infra.Common.Events;
using Prism.Events;

namespace GarsaTec.Authentication.Events
{
    /// <summary>
    /// Result of confirming a new account's e-mail; Data is a ResetPasswordResult.
    /// </summary>
    public class ConfirmRegisterMemberEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
