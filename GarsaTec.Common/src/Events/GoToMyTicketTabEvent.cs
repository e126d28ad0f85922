using Infra.Common.Events;
using Prism.Events;

namespace GarsaTec.Common.Events
{
    /// <summary>
    /// Show the My tickets tab, as after a booking is made.
    /// </summary>
    public class GoToMyTicketTabEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
