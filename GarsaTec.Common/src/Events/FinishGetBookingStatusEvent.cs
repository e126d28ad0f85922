using Infra.Common.Events;
using Prism.Events;

namespace GarsaTec.Common.Events
{
    /// <summary>
    /// A payment-state lookup finished; Data is the BookingStatusOutput.
    /// </summary>
    public class FinishGetBookingStatusEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
