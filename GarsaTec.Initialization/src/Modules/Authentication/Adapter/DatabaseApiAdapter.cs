/*
 * Static wrappers map each server call to an HTTP method, a configured base address and a relative
 * route on DBApiAdapterBase, and every call gets a new request id. User and device calls use
 * MakeRequest. Settings, category and sync calls use MakeRequest1 with named accessToken and
 * request_guid arguments. The user lookup goes to DanhMuc_api, profile and device posts go to
 * Mobile_api, settings and categories go to GarsaTec_api, and sync goes to MGarsaTec_api. A
 * missing token defaults to the empty string.
 */
using Infra.Common.Adapter;
using Infra.Common.Config;
using Infra.Common.DTO;
using Infra.Common.Form.Models;
using GarsaTec.Common.Dto;
using System;
using System.Threading.Tasks;

namespace Modules.Authentication.Adapter
{
    public static class DatabaseApiAdapter
    {
        #region [Nguoi dùng]
        /// <summary>
        /// GET whose parameters object carries the single UserName value.
        /// </summary>
        public static Task<ResponseDetail<NhanVienModel>> GetNhanVienByUserNameAsync(string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest<NhanVienModel>
                (ResfulApiMethod.Get,
                Configuration.DanhMuc_api,
                "api/NhanVien/GetNhanVienByUserName",
                new { UserName = userName },
                access_token,
                Guid.NewGuid().ToString("N")
            );
        }

        /// <summary>
        /// Posts the whole model. StaffProfileService treats StatusCode 0 in the returned
        /// ResponseDetail as success.
        /// </summary>
        public static Task<ResponseDetail<int>> CapNhatThongTinNhanVienAsync(NhanVienModel input, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest<int>
                (ResfulApiMethod.Post,
                Configuration.Mobile_api,
                "api/NhanVien/CapNhatThongTinNhanVien",
                input,
                access_token,
                Guid.NewGuid().ToString("N")
            );
        }
        /// <summary>
        /// The three device posts here share one shape and differ only in model type and route.
        /// </summary>
        public static Task<ResponseDetail<int>> CapNhatThietBiDangNhapAsync(ThemMoiDangKyThietBiModel input, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest<int>
                (ResfulApiMethod.Post,
                Configuration.Mobile_api,
                "api/NhanVien/DangKyThietBiDangNhap",
                input,
                access_token,
                Guid.NewGuid().ToString("N")
            );
        }
        public static Task<ResponseDetail<int>> DangKyThietBiFireBase(ThietBiFireBaseModel input, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest<int>
                (ResfulApiMethod.Post,
                Configuration.Mobile_api,
                "api/NhanVien/DangKyThietBiFireBase",
                input,
                access_token,
                Guid.NewGuid().ToString("N")
            );
        }
        public static Task<ResponseDetail<int>> XoaThietBiDangNhapAsync(XoaDangKyThietBiModel input, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest<int>
                (ResfulApiMethod.Post,
                Configuration.Mobile_api,
                "api/NhanVien/XoaDangKyThietBiDangNhap",
                input,
                access_token,
                Guid.NewGuid().ToString("N")
            );
        }
        #endregion

        #region [Hệ thống]

        /// <summary>
        /// lay du lieu cua cau hinh he thong
        /// </summary>
        public static Task<ResponseDetail<SettingOutput>> GetSetingDataAsync(SettingInput input, string access_token = "")
        {
            // new { input } wraps the argument in an anonymous object with one property named
            // input, instead of passing the argument itself as the other posts do.
            return DBApiAdapterBase.MakeRequest1<SettingOutput>
                (ResfulApiMethod.Post,
                Configuration.GarsaTec_api,
                "api/HeThong/GetSetting", new { input },
                accessToken: access_token,
                request_guid: Guid.NewGuid().ToString("N")
            );
        }

        #endregion

        #region [Danh mục]


        /// <summary>
        /// GET with a null parameters object, so only the token and request id go with it.
        /// </summary>
        public static Task<ResponseDetail<DanhMucOutput>> GetAllDanhMucAsync(string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<DanhMucOutput>
                (ResfulApiMethod.Get,
                Configuration.GarsaTec_api,
                "api/HeThong/GetDanhMuc",null,
                accessToken: access_token,
                request_guid: Guid.NewGuid().ToString("N")
           );
        }

        #endregion

        #region [Đồng bộ]

        /// <summary>
        /// userName is passed as a positional argument after the null body, and the call goes to
        /// the MGarsaTec_api endpoint.
        /// </summary>
        public static Task<ResponseDetail<DataSyncbyUserIDOutput>> GetDataByUserIDAsync(string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<DataSyncbyUserIDOutput>
                (ResfulApiMethod.Get,
                Configuration.MGarsaTec_api,
                "api/TaiKhoan/GetDataSyncByTaiKhoanID",null,
                userName,
                accessToken: access_token,
                request_guid: Guid.NewGuid().ToString("N")
           );
        }
        #endregion
    }
}
