/*
 * Drives the screen where the signed-in staff member edits their own profile and avatar.
 * OnNavigatedTo binds a JSON round-trip copy of Settings.Current.UserProfile. SaveCommand checks
 * the phone number, asks for confirmation and starts the update through IStaffProfileService,
 * while PickPhotoCommand asks for a photo source and starts the avatar update. Neither command
 * awaits its task: handlers of the UpdateUserInfo and UpdateUserAvatar events show the outcome,
 * and the two task fields keep a second request from starting while one is still running.
 */
using System.Threading.Tasks;
using Infra.Common.Events;
using Infra.Common.Form.Helpers;
using Infra.Common.Form.Models;
using Infra.Common.Helpers;
using Infra.Common.ViewModels;
using Newtonsoft.Json;
using GarsaTec.Common.Events;
using GarsaTec.Common.Helpers;
using GarsaTec.Initialization.Services;
using GarsaTec.Initialization.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;

namespace GarsaTec.Initialization.ViewModels
{
    public class AccountDetailViewModel : BaseViewModel
    {
        IStaffProfileService _staffProfileService;
        IPageDialogService _pageDialogService;
        IEventAggregator _eventAggregator;
        public AccountDetailViewModel(INavigationService navigationService,
                                      IPageDialogService pageDialogService,
                                      IStaffProfileService staffProfileService,
                                      IEventAggregator eventAggregator)
             : base(navigationService)
        {
            _eventAggregator = eventAggregator;
            _staffProfileService = staffProfileService;
            _pageDialogService = pageDialogService;
            SaveCommand = new DelegateCommand(OnSaveCommandExecuted);
            CancelCommand = new DelegateCommand(OnCancelCommandExecuted);
            PickPhotoCommand = new DelegateCommand(OnPickPhotoCommandExecuted);
            // Each subscription is paired with an Unsubscribe in Destroy, and
            // ThreadOption.UIThread makes the handlers run on the UI thread, where they show
            // dialogs.
            _eventAggregator.GetEvent<Modules.Initialize.Events.UpdateUserInfo>().Subscribe(onFinishUpdateUserInfoEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<Modules.Initialize.Events.UpdateUserAvatar>().Subscribe(onUpdateAvatarEvent, ThreadOption.UIThread);
        }


        public override void Destroy()
        {
            _eventAggregator.GetEvent<Modules.Initialize.Events.UpdateUserInfo>().Unsubscribe(onFinishUpdateUserInfoEvent);
            _eventAggregator.GetEvent<Modules.Initialize.Events.UpdateUserAvatar>().Unsubscribe(onUpdateAvatarEvent);
            // Unsubscribing comes first so no event handler runs after the dialog service below is
            // set to null.
            _userProfile = null;
            UpdateAvatarTask = null;
            UpdateUserTask = null;
            _eventAggregator = null;
            _pageDialogService = null;
            _staffProfileService = null;
        }

        private async void onFinishUpdateUserInfoEvent(BackGrndMsg msg)
        {
            // Only the exact code "ERROR" counts as failure; any other code, including null, shows
            // the success message.
            if (msg.Code == "ERROR")
            {
                await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Error_message"), "Có lỗi khi cập nhật tài khoản. Vui lòng thử lại hoặc liên hệ hỗ trợ", TranslateExtension.GetStringTransplated("Agree"));
            }
            else
            {
                await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"), "Cập nhật thông tin tài khoản thành công.", TranslateExtension.GetStringTransplated("Agree"));
            }
        }

        private async void onUpdateAvatarEvent(BackGrndMsg msg)
        {
            if (msg.Code == "ERROR")
            {
                await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Error_message"), msg.Message, TranslateExtension.GetStringTransplated("Close"));
            }
            else
            {
                // On success the handler only re-raises Avartar, so the binding re-reads the link
                // built from UserProfile.Avarta.
                RaisePropertyChanged("Avartar");
            }
        }

        #region Binding Property

        public string Avartar
        {
            get
            {
                // UserProfile is never null here because its getter creates an empty model; the
                // name "ic_no_image" is handed to MediaHelper along with the avatar value.
                return MediaHelper.GetImagePreviewLink(UserProfile.Avarta, "ic_no_image");
            }
        }


        NhanVienModel _userProfile;
        public NhanVienModel UserProfile
        {
            get
            {
                // Creating an empty model on first read lets bindings read fields before
                // OnNavigatedTo has set a profile.
                if (_userProfile == null)
                    _userProfile = new NhanVienModel();
                return _userProfile;
            }
            set
            {
                SetProperty(ref _userProfile, value, () =>
                {
                    RaisePropertyChanged("UserProfile");
                });
            }
        }

        #endregion
        public DelegateCommand LogoutCommand { get; }
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Binds to a copy of the profile held by Settings.Current, so edits reach the cached
            // settings only when a save succeeds.
            UserProfile = JsonConvert.DeserializeObject<NhanVienModel>(JsonConvert.SerializeObject(GarsaTec.Common.Helpers.Settings.Current.UserProfile));
            // Avartar depends on UserProfile, but the setter raises only UserProfile, so Avartar
            // is raised here by hand.
            RaisePropertyChanged("Avartar");
        }
        #region Cancel method

        public DelegateCommand CancelCommand { get; }

        private void OnCancelCommandExecuted()
        {
            GoBackAsync();
        }

        #endregion

        #region Save method
        Task UpdateUserTask;
        public DelegateCommand SaveCommand { get; }

        private async void OnSaveCommandExecuted()
        {


            // An empty, blank or missing phone number skips the format check.
            if (UserProfile.DienThoai?.Trim().Length > 0)
            {
                // The untrimmed value is checked, so leading or trailing spaces reach
                // IsPhoneNumber as typed.
                if (!StringHelper.IsPhoneNumber(UserProfile.DienThoai))
                {
                    await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"), "Bạn nhập số điện thoại chưa đúng định dạng! Nhập lại.", TranslateExtension.GetStringTransplated("Agree"));
                    return;
                }
            }
            // With an accept and a cancel label, DisplayAlertAsync returns true only for the
            // accept button, so the second button leaves the profile unsaved.
            if (await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"), "Bạn có chắc chắn muốn cập nhật thông tin không?", TranslateExtension.GetStringTransplated("Agree"), "Thoát"))
            {
                // A new update starts only when none has run or the last one has completed; a tap
                // while one is running is dropped without a message.
                if (UpdateUserTask == null)
                    UpdateUserTask = _staffProfileService.CapNhatThongTinNhanVien(UserProfile);
                else if (UpdateUserTask.IsCompleted)
                    UpdateUserTask = _staffProfileService.CapNhatThongTinNhanVien(UserProfile);
            }
        }

        #endregion
        Task UpdateAvatarTask;
        public DelegateCommand PickPhotoCommand { get; }

        private async void OnPickPhotoCommandExecuted()
        {
            // As with saving, a pick is ignored while the previous avatar update is still running.
            if (UpdateAvatarTask != null && !UpdateAvatarTask.IsCompleted)
                return;

            var actions = new System.Collections.Generic.List<string>();
            actions.Add("Camera");
            actions.Add("Thư viện");
            actions.Add("Thoát");

            // Empty strings are passed for the cancel and destroy buttons, so the three entries in
            // actions are the only choices.
            var action = await _pageDialogService.DisplayActionSheetAsync("Bạn chọn ảnh từ?", "", "", actions.ToArray());
            // "Thoát" or a dismissed sheet picks no photo; the service takes "Camera" or the gallery.
            if (action != "Camera" && action != "Thư viện")
                return;
            // The chosen label itself is passed on as the source, together with the bound copy of
            // the profile.
            UpdateAvatarTask = _staffProfileService.UpdateAvata(UserProfile, action);
        }


    }
}
