using Infra.Common.Events;
using Prism.Events;

namespace GarsaTec.Common.Events
{
    /// <summary>
    /// A booking lookup finished; Data is the BookingInfoOutput.
    /// </summary>
    public class FinishGetBookingsEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
