namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// One ticket to return, with the fee (code MaLP) and the amount paid back, in thousands of
    /// dong.
    /// </summary>
    public class ListTicketChonTra
    {
        public long TicketID { get; set; }
        public decimal LePhi { get; set; }
        public string MaLP { get; set; }
        public decimal TienTra { get; set; }
    }
}
