using Infra.Common.Events;
using Prism.Events;

namespace GarsaTec.TimVe.Events
{
    /// <summary>
    /// Carries the result of releasing every held seat (NhaVeListOutput), or an "ERROR" message with no data.
    /// </summary>
    public class FinishNhaVeListEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
