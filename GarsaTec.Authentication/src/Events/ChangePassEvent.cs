using Infra.Common.Events;
using Prism.Events;

namespace GarsaTec.Authentication.Events
{
    /// <summary>
    /// Result of a password change: Code "ERROR" with Message (a translation key or text) on
    /// failure.
    /// </summary>
    public class ChangePassEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
