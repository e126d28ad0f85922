using System.Collections.Generic;

namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// Check that the children's tickets may go with the given adult ticket on each leg.
    /// </summary>
    public class CheckAdultTicketInput
    {
        public long AdultTicketID { get; set; }
        public long ReturnAdultTicketID { get; set; }
        public List<CheckAdultTicketInputChild> Children { get; set; }
        public List<CheckAdultTicketInputChild> ReturnChildren { get; set; }
    }
}
