namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// Status 0 when the check passed; otherwise ErrMsg says why.
    /// </summary>
    public class CheckAdultTicketOutput
    {
        public int Status { get; set; }
        public string ErrMsg { get; set; }
    }
}
