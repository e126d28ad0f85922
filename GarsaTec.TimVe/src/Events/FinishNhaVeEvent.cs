using Infra.Common.Events;
using Prism.Events;

namespace GarsaTec.TimVe.Events
{
    /// <summary>
    /// Carries the seat whose hold was released; an "ERROR" message carries the seat too.
    /// </summary>
    public class FinishNhaVeEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
