/*
 * Another Prism pub/sub event carrying a BackGrndMsg; it adds nothing to its base.
 */
using Infra.Common.Events;
using Prism.Events;

namespace GarsaTec.CheckOut.Events
{
    public class FinishSaveBookingEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
