/*
 * Flat record of one staff member with no logic of its own: every member is an auto-property that
 * is read and written as a whole. Nullable numbers and dates keep an absent value apart from 0 or
 * DateTime.MinValue, whereas NhanVienID, TotalCount and Deleted default to 0, 0 and false.
 */
using System;

namespace Infra.Common.Form.Models
{
    public class NhanVienModel
    {
        public int NhanVienID { get; set; }
        public string TenNV { get; set; }
        public string PathDonVi { get; set; }
        public string MaCT { get; set; }
        public short? LoaiNV { get; set; }
        public string UserName { get; set; }
        public string UserID { get; set; }
        public string Email { get; set; }
        public string DiaChi { get; set; }
        public string DienThoai { get; set; }
        public DateTime? NgaySinh { get; set; }
        public short? GioiTinh { get; set; }
        public string CMT { get; set; }
        public DateTime? NgayCapCMT { get; set; }
        public string SDTNguoiThan { get; set; }
        public string BiDanh { get; set; }
        public string Avarta { get; set; }
        public int? LoaiGPLX { get; set; }
        public DateTime? NgayHetHanGPLX { get; set; }
        public string SoGiayPhepLX { get; set; }
        public short? TrangThai { get; set; }
        public DateTime? CreatedDate { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public int? ModifiedBy { get; set; }
        public bool Deleted { get; set; }
        public string ThietBiID { get; set; }
        public int TotalCount { get; set; }
        public string TenCT { get; set; }
        /// <summary>
        /// This and the three Ext properties below are get-only auto-properties, and no constructor
        /// in this class assigns them, so nothing here gives them a value.
        /// </summary>
        public string TenLoaiNV { get; }
        public string NgaySinhExt { get; }
        public string NgayCapCMTExt { get; }
        public string NgayHetHanGPLXExt { get; }
        public string FileAPIKey { get; set; }
        public string MapAPIKey { get; set; }
        public string LogoUrl { get; set; }
    }
}
