/*
 * Answer to GetBangGiaVeByTauInput: the train's table as a DMLoaiCho list.
 */
using GarsaTec.Common.Models;
using System.Collections.Generic;

namespace GarsaTec.Common.Dto
{
    public class GetBangGiaVeByTauOutput
    {
        public List<DMLoaiCho> BangGiaVes { get; set; }
    }
}
