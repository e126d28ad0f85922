using Infra.Common.Events;
using Prism.Events;

namespace GarsaTec.Common.Events
{
    /// <summary>
    /// A downloaded ticket could not be opened ("ERROR").
    /// </summary>
    public class FinishOpenPDFEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
