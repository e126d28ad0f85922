using Infra.Common.Events;
using Prism.Events;

namespace GarsaTec.Common.Events
{
    /// <summary>
    /// The cached bookings are ready to show; Data is null.
    /// </summary>
    public class FinishGetBookingCacheEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
