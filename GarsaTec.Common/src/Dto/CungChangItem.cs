using System;

namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// A route saved to the user's account.
    /// </summary>
    public class CungChangItem
    {
        public long Id { get; set; }
        public string MaGaDi { get; set; }
        public string MaGaDen { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
