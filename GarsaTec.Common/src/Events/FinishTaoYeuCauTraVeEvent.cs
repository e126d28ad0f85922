using Infra.Common.Events;
using Prism.Events;

namespace GarsaTec.Common.Events
{
    /// <summary>
    /// A ticket-return request finished; Data is the YeuCauTraVeOutput.
    /// </summary>
    public class FinishTaoYeuCauTraVeEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
