/*
 * A Prism event whose message carries the result of a train search.
 */
using Infra.Common.Events;
using GarsaTec.Common.Models;
using Prism.Events;

namespace GarsaTec.TimVe.Events
{
    public class FinishTimKiemTauEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
