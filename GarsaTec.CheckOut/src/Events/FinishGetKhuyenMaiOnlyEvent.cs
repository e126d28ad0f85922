/*
 * Prism event type that publishes a BackGrndMsg to its subscribers.
 */
using Infra.Common.Events;
using Prism.Events;

namespace GarsaTec.CheckOut.Events
{
    public class FinishGetKhuyenMaiOnlyEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
