/*
 * Contract for staff profile changes: sending profile data and replacing the avatar image.
 */
using Infra.Common.Form.Models;
using System.Threading.Tasks;

namespace GarsaTec.Initialization.Services
{
    public interface IStaffProfileService
    {
        Task CapNhatThongTinNhanVien(NhanVienModel input);

        Task UpdateAvata(NhanVienModel UserProfile, string source);
    }
}
