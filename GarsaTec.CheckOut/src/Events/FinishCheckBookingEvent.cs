/*
 * A Prism pub/sub event with a BackGrndMsg payload and no members of its own.
 */
using Infra.Common.Events;
using Prism.Events;

namespace GarsaTec.CheckOut.Events
{
    public class FinishCheckBookingEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
