/*
 * Shows a selectable list of PThuc items loaded from the data service and reports the user's
 * choice to subscribers through MessagingCenter with this popup as sender. Tapping an item with
 * MaPT 2, 7 or 13 opens the birth-date picker first; the date handler checks that date against the
 * travel day, may swap the choice to the MaPT 1 item, and then sends the result and closes. Any
 * other item is sent and the popup closes at once. A per-item button opens a ChiTietDoiTuongPopup
 * with localized text picked by MaPT.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GarsaTec.Common.Models;
using Prism.Services;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GarsaTec.Common.Services;
using Infra.Common.Form.Helpers;
#pragma warning disable RCS1163, IDE0060
namespace GarsaTec.CheckOut.Controls.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DoiTuongPopup : PopupPage
    {

        /// <summary>
        /// Holds the last push of the detail popup so that a second tap while that push is still
        /// running is ignored.
        /// </summary>
        Task task;
        IPageDialogService _pageDialogService { set; get; }
        public ObservableCollection<PThuc> DanhSachDoiTuong { set; get; }
        public PThuc _doiTuongHienTai { set; get; }
        public DateTime _ngayGioDiTau { set; get; }
        private bool _isFirst { set; get; }
        private ICommonDataService _dataService;

        public DoiTuongPopup(PThuc doiTuong, DateTime ngayGioDiTau, IPageDialogService pageDialogService, ICommonDataService dataService)
        {
            InitializeComponent();
            _pageDialogService = pageDialogService;
            _dataService = dataService;
            _ngayGioDiTau = ngayGioDiTau;
            // doiTuong must not be null, because its MaPT is read for every item in the loop
            // below.
            DanhSachDoiTuong = new ObservableCollection<PThuc>(_dataService.getListDoiTuongKH());
            foreach (var item in DanhSachDoiTuong)
            {
                // Marks every item whose MaPT equals the passed-in one, so more than one can be
                // selected if codes repeat in the list.
                item.IsSelected = doiTuong.MaPT == item.MaPT ? true : false;
            }
            _doiTuongHienTai = doiTuong;
            BindableLayout.SetItemsSource(listDoiTuong, DanhSachDoiTuong);
            _isFirst = true;
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The sender must be a StackLayout bound to a PThuc, or the cast or member access
            // throws.
            PThuc item = (PThuc)((sender as StackLayout).BindingContext);
            _doiTuongHienTai = item;

            // These three codes need a birth date, so the choice is completed in
            // dpNgaySinh_DateSelected rather than here.
            if (item.MaPT == 2 || item.MaPT == 7 || item.MaPT == 13)
            {
                dpNgaySinh.Focus();
            }
            else
            {
                MessagingCenter.Send(this, "UpdateDoiTuong", _doiTuongHienTai);
                await PopupNavigation.Instance.PopAsync();
            }
        }

        private async void dpNgaySinh_DateSelected(object sender, DateChangedEventArgs e)
        {
            // Both values are rebuilt from year, month and day only, so time of day cannot affect
            // the age comparisons below.
            DateTime ngaySinh = new DateTime(dpNgaySinh.Date.Year,dpNgaySinh.Date.Month,dpNgaySinh.Date.Day);
            DateTime ngayDiTau = new DateTime(_ngayGioDiTau.Year, _ngayGioDiTau.Month, _ngayGioDiTau.Day);
            // Because && binds tighter than ||, this reads as code 13 with a birth date after the
            // 60-year cutoff, or code 2 or 7 with a birth date before the 10-year cutoff. For
            // example, code 13 with a birth date 59 years before the travel day fails the first
            // test and shows the alert.
            if ((_doiTuongHienTai.MaPT == 13 && ngayDiTau.AddYears(-60) < ngaySinh) ||
                (_doiTuongHienTai.MaPT == 2 || _doiTuongHienTai.MaPT == 7) && ngaySinh < ngayDiTau.AddYears(-10))
            {
                await _pageDialogService.DisplayAlertAsync("Notification".GetStringTransplated(),
                    "Confirm_select_object1".GetStringTransplated(), "Close".GetStringTransplated());
                // If the list holds no item with MaPT 1, the current choice is left unchanged and
                // still sent below.
                PThuc nguoiLon = DanhSachDoiTuong.Where(x => x.MaPT == 1).FirstOrDefault();
                if (nguoiLon != null)
                {
                    _doiTuongHienTai = nguoiLon;
                }

            }
            else
            if (_doiTuongHienTai.MaPT == 2 || _doiTuongHienTai.MaPT == 7)
            {
                // A birth date under six years before the travel day only shows a notice; the
                // birth date and the choice are still sent.
                if (ngaySinh > ngayDiTau.AddYears(-6))
                {
                    await _pageDialogService.DisplayAlertAsync("Notification".GetStringTransplated(),
                    "Confirm_select_object".GetStringTransplated(), "Close".GetStringTransplated());
                }
                MessagingCenter.Send(this, "UpdateSoGiayTo", dpNgaySinh.Date.ToShortDateString());
            } 
            MessagingCenter.Send(this, "UpdateDoiTuong", _doiTuongHienTai);
            await PopupNavigation.Instance.PopAsync();
        }

        private async void imgback_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }

        private void btnChiTietDoiTuong_Clicked(object sender, EventArgs e)
        {
            // The item comes from the BindingContext of the button's parent, not of the button
            // itself.
            PThuc item = (PThuc)(((ImageButton)sender).Parent.BindingContext);
            string mess = "";
            if (item != null)
            {
                switch (item.MaPT)
                {
                    case 1:
                        mess = "Use_of_identification_documents_(Passport)".GetStringTransplated() + "\n" +
                            "Warning_select object1".GetStringTransplated() + "\n" +
                            "Warning_select object2".GetStringTransplated();
                        break;
                    case 2:
                        mess = "Warning_select object3".GetStringTransplated() + "\n" +
                            "Warning_select object4".GetStringTransplated() + "\n" +
                            "Warning_select object5".GetStringTransplated() + "\n" +
                            "Warning_select object6".GetStringTransplated();
                        break;
                    case 7:
                        mess = "Warning_select object3".GetStringTransplated() + "\n" +
                            "Warning_select object4".GetStringTransplated() + "\n" +
                            "Warning_select object5".GetStringTransplated() + "\n" +
                            "Warning_select object6".GetStringTransplated();
                        break;
                    case 12:
                        mess = "Warning_select object7".GetStringTransplated() + "\n" +
                            "Warning_select object8".GetStringTransplated() + "\n" +
                            "Warning_select object9".GetStringTransplated();
                        break;
                    case 13:
                        mess = "Warning_select object10".GetStringTransplated() + "\n" +
                            "Warning_select object11".GetStringTransplated() + "\n" +
                            "Warning_select object8".GetStringTransplated() + "\n" +
                            "Warning_select object2".GetStringTransplated();
                        break;
                    // Codes without a case leave mess empty, but the detail popup is still pushed.
                    default:
                        break;
                }
                // A new push starts only when none has run yet or the previous one has completed.
                if (task == null || (task != null && task.IsCompleted == true))
                {
                    task = PopupNavigation.PushAsync(new ChiTietDoiTuongPopup(item, mess), true);
                }
            }
        }
    }
}
