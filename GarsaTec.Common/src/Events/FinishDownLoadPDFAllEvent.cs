using Infra.Common.Events;
using Prism.Events;

namespace GarsaTec.Common.Events
{
    /// <summary>
    /// The download of all PDFs of a booking finished; on "SUCCESS" Data is the booking code.
    /// </summary>
    public class FinishDownLoadPDFAllEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
