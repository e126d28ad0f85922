using Infra.Common.Events;
using Prism.Events;

namespace GarsaTec.TimVe.Events
{
    /// <summary>
    /// Carries the coach whose seats were searched, now filled, or an "ERROR" message with no data.
    /// </summary>
    public class FinishTimKiemChoByToaXeEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
