using System.Collections.Generic;

namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// One result per ticket of the request.
    /// </summary>
    public class NhaVeListOutput
    {
        public List<NhaVeListItem> Result { get; set; }
    }

    /// <summary>
    /// Status 1 when the ticket's seat was released.
    /// </summary>
    public class NhaVeListItem
    {
        public long TicketId { get; set; }
        public int Status { get; set; }
    }
}
