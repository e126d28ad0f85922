using Infra.Common.Events;
using Prism.Events;

namespace GarsaTec.Common.Events
{
    /// <summary>
    /// A ticket PDF download finished; on "SUCCESS" Data is the booking code.
    /// </summary>
    public class FinishDownLoadPDFEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
