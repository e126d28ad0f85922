using Infra.Common.Events;
using Prism.Events;

namespace GarsaTec.Common.Events
{
    /// <summary>
    /// The check of children's tickets against the adult ticket finished; Data is the CheckAdultTicketOutput.
    /// </summary>
    public class FinishCheckAdultTicketEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
