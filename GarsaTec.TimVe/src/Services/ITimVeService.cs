using System.Collections.Generic;
using System.Threading.Tasks;
using GarsaTec.Common.Dto;
using GarsaTec.Common.Models;

namespace GarsaTec.TimVe.Services
{
    /// <summary>
    /// Train search and seat hold calls. Each returns a plain Task; the result is delivered only by
    /// the matching GarsaTec.TimVe.Events event.
    /// </summary>
    public interface ITimVeService
    {
        Task GetDSTauAsync(TimKiemTauInput input);
        Task GetBangGiaVeByTauIdAsync(GetBangGiaVeByTauInput input);
        Task TimKiemChoByToaXeAsync(TimKiemChoByToaXeInput input, DMToaXeVatLy toaxe);
        Task NhaVeAsync(NhaVeInput input, DMLoaiChoVatLy cho);
        Task XinVeAsync(XinVeInput input, DMLoaiChoVatLy cho);
        Task NhaVeListAsync(NhaVeListInput input);
        /// <summary>
        /// Fills nhomCho.KhoangGiaText with the price range of the group's coaches.
        /// </summary>
        Task CalcKhoangGiaByNhomChoAsync(List<DMLoaiCho> bangGiaVe, List<DMToaXeVatLy> listToaXe, NhomCho nhomCho);
    }
}
