using Infra.Common.Config;
using Infra.Common.Form.Models;

namespace GarsaTec.Common.Helpers
{
    /// <summary>
    /// The signed-in user and their tokens, cached as one object. UserName is null or empty for
    /// a guest. AccessToken is the staff API token ("Bearer ..."), AccessToken1 the account
    /// server's.
    /// </summary>
    public class SettingInfo
    {
        /// <summary>
        /// Prefix of the local cache stores.
        /// </summary>
        public string AppName { get; set; } = Configuration.AppName;
        public string UserName { get; set; }
        public string UserFullName { get; set; }
        public long TaiKhoanID { get; set; }
        /// <summary>
        /// The same value as MatKhau, under the name the change of password writes.
        /// </summary>
        public string PassWord { get => MatKhau; set => MatKhau = value; }
        /// <summary>
        /// The password kept when the user chose to remember the sign-in (LuuTK).
        /// </summary>
        public string MatKhau { get; set; }
        public bool LuuTK { get; set; }
        public string AccessToken { get; set; }
        public string AccessToken1 { get; set; }
        public string RefreshToken { get; set; }
        public string DeviceID { get; set; }
        public NhanVienModel UserProfile { get; set; }
    }
}
