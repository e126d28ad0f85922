using Infra.Common.Events;
using Prism.Events;

namespace GarsaTec.TimVe.Events
{
    /// <summary>
    /// Carries the fare table of one train: the list of DMLoaiCho on success, or an "ERROR" message with no data.
    /// </summary>
    public class FinishGetBangGiaVeByTauIdEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
