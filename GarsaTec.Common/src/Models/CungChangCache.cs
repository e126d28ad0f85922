using System;

namespace GarsaTec.Common.Models
{
    /// <summary>
    /// A route the user searched before. Id is the server's id, 0 for a route kept only here.
    /// </summary>
    public class CungChangCache : BaseModel
    {
        public long Id { get; set; }
        public DMGa GaDi { get; set; }
        public DMGa GaDen { get; set; }
        public DateTime NgayTimKiem { get; set; }
        public string UserName { get; set; }
    }
}
