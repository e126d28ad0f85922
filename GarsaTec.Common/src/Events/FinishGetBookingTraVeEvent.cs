using Infra.Common.Events;
using Prism.Events;

namespace GarsaTec.Common.Events
{
    /// <summary>
    /// The tickets of a booking for return were loaded; Data is the BookingInfoTraVeOutput.
    /// </summary>
    public class FinishGetBookingTraVeEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
