/*
 * Staff profile changes run on a thread-pool task, and their outcome is reported through Prism
 * events rather than return values. CapNhatThongTinNhanVien posts the model through
 * DatabaseApiAdapter with the stored access token. On success it updates Settings.Current,
 * persists it through IDataService.SaveSettings, and then publishes UpdateUserInfo. UpdateAvata
 * obtains a photo on the UI thread and uploads it with credentials from the stored profile. It
 * sets the address on the caller's model and publishes UpdateUserAvatar. Subscribers tell failure
 * by the first BackGrndMsg argument being "ERROR"; an exception inside either task faults it with
 * no event published.
 */
using System;
using Prism.Events;
using GarsaTec.Common.Helpers;
using System.Threading.Tasks;
using Infra.PhotoCamera.Services;
using Xamarin.Forms;
using GarsaTec.Common;
using Infra.PhotoCamera.Models;
using Modules.Initialize.Events;
using Infra.Common.Form.Models;
using Infra.Common.Events;
using Newtonsoft.Json;

namespace GarsaTec.Initialization.Services
{
    public class StaffProfileService : IStaffProfileService
    {
        IEventAggregator _eventAggregator;
        IMediaService _mediaService;
        IDataService _dataService;

        public StaffProfileService(IEventAggregator eventAggregator,
                                   IMediaService mediaService,
                                   IDataService dataService)
        {
            _dataService = dataService;
            _eventAggregator = eventAggregator;
            _mediaService = mediaService;
        }

        public Task CapNhatThongTinNhanVien(NhanVienModel input)
        {
            return Task.Run(async () =>
            {
                // The returned task completes only after the server call and any event publishing,
                // so awaiting it waits for both.
                var rs = await Modules.Authentication.Adapter.DatabaseApiAdapter.CapNhatThongTinNhanVienAsync(input, Settings.Current.AccessToken);
                // StatusCode 0 counts as success. Only then is the stored profile replaced by a copy
                // of the input, so later unsaved edits of the input stay out of it, and the cached
                // name fields refreshed from it.
                if (rs.StatusCode == 0)
                {
                    Settings.Current.UserProfile = JsonConvert.DeserializeObject<NhanVienModel>(JsonConvert.SerializeObject(input));
                    Settings.Current.UserName = Settings.Current.UserProfile.UserName;
                    Settings.Current.UserFullName = Settings.Current.UserProfile.TenNV;
                    _dataService.SaveSettings();

                    _eventAggregator.GetEvent<UpdateUserInfo>().Publish(new BackGrndMsg("UpdateUserInfo",
                                                        "Finish update user infor",
                                                        null));
                }
                else
                {
                    // On failure the server's message is forwarded, and Settings.Current and
                    // stored settings stay unchanged.
                    _eventAggregator.GetEvent<UpdateUserInfo>().Publish(new BackGrndMsg("ERROR", rs.Message, null));
                }
            });
        }

        public Task UpdateAvata(NhanVienModel UserProfile, string source)
        {
            return Task.Run(async () =>
            {
                // The returned media task is awaited here, so photo holds its result. Any source
                // other than exactly "Camera", including null, opens the gallery.
                var photo = await Device.InvokeOnMainThreadAsync(() =>
                {
                    return source == "Camera" ?
                        _mediaService.TakePhotoCameraAsync() :
                        _mediaService.PickPhotoGaleryAsync();
                });
                // With no photo the method returns without publishing any event, so subscribers
                // hear nothing.
                if (photo == null)
                {
                    return;
                }

                // Only the last photo in the returned list is uploaded; with three photos, index 2
                // is used.
                var avt = photo[photo.Count-1];

                // Company and key come from the stored profile, not from the UserProfile argument.
                var url_image_upload = await MediaHelper.UploadImageAsyncNewV2(Settings.Current.UserProfile.MaCT, Settings.Current.UserProfile.FileAPIKey, avt);

                if (!string.IsNullOrEmpty(url_image_upload))
                {
                    // This changes only the passed model. The address reaches Settings.Current
                    // only if this model is later passed to CapNhatThongTinNhanVien.
                    UserProfile.Avarta = url_image_upload;
                    _eventAggregator.GetEvent<UpdateUserAvatar>().Publish(new BackGrndMsg("Update Avatar",
                                                        "Upload Avatar success", UserProfile.Avarta));
                }
                else
                {
                    _eventAggregator.GetEvent<UpdateUserAvatar>().Publish(new BackGrndMsg("ERROR", "Có lỗi khi upload ảnh", null));
                }
            });

        }

    }
}
