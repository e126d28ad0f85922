namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// Answer of the account-data calls: the saved item's Id.
    /// </summary>
    public class UpdateDataByUserOutput
    {
        public long Id { get; set; }
        public bool Successed { get; set; }
    }
}
