using Infra.Common.Events;
using Prism.Events;

namespace GarsaTec.Common.Events
{
    /// <summary>
    /// A change of payment gateway finished; Data is the UpdateBookingOutput.
    /// </summary>
    public class FinishUpdatePaymentMethodEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
