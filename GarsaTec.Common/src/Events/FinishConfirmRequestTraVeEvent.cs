using Infra.Common.Events;
using Prism.Events;

namespace GarsaTec.Common.Events
{
    /// <summary>
    /// The confirmation of a ticket return finished; Data is the ConfirmRequestTraVeOutput.
    /// </summary>
    public class FinishConfirmRequestTraVeEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
