using Infra.Common.Events;
using Prism.Events;

namespace GarsaTec.TimVe.Events
{
    /// <summary>
    /// Carries the seat a hold was asked for, with its new status and, when refused, the reason as the message.
    /// </summary>
    public class FinishXinVeEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
