using GarsaTec.Common.Models;
using System.Collections.Generic;

namespace GarsaTec.Common.Dto
{
    public class TimKiemTauOutput
    {
        public List<DMTau> ListTau { get; set; }
        /// <summary>
        /// The session code that every later hold, release and booking call sends.
        /// </summary>
        public string BookingCode { get; set; }
    }
}
