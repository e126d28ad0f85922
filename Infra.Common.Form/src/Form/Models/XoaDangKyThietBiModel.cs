/*
 * Pairs a ThietBiID with a UserName as plain properties only.
 */
namespace Infra.Common.Form.Models
{
    public class XoaDangKyThietBiModel
    {
        public string ThietBiID { get; set; }

        public string UserName { get; set; }
    }
}
