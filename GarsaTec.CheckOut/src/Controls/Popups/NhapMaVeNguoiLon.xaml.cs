/*
 * Popup that asks for the adult ticket codes going with a child check-out, then passes them to the
 * check-out service. The constructor shows the return-code row only for a round trip
 * (Settings.IsKhuHoi) with at least one returning child. OK validates the codes, parses them into
 * long IDs on the shared input object, starts the check and closes the popup. The _task field
 * keeps repeated presses from starting another check while one is still running.
 */
using System;
using GarsaTec.Common.Dto;
using GarsaTec.Common.Helpers;
using GarsaTec.CheckOut.Services;
using Rg.Plugins.Popup.Services;
using Prism.Services;
using Infra.Common.Form.Helpers;
using Xamarin.Forms.Xaml;

namespace GarsaTec.CheckOut.Controls.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NhapMaVeNguoiLon : Rg.Plugins.Popup.Pages.PopupPage
    {

        public NhapMaVeNguoiLon(CheckAdultTicketInput inputCheckTreEm, IPageDialogService pageDialogService, ICheckOutService checkOutService)
        {
            InitializeComponent();

            _pageDialogService = pageDialogService;
            _checkOutService = checkOutService;
            _inputCheckTreEm = inputCheckTreEm;

            // btnOk_Clicked later reads this visibility to decide whether the return code is
            // required and parsed.
            if (Settings.IsKhuHoi && _inputCheckTreEm.ReturnChildren != null && _inputCheckTreEm.ReturnChildren.Count > 0)
            {
                StackChieuVe.IsVisible = true;
            }
            else
            {
                StackChieuVe.IsVisible = false;
            }

        }

        /// <summary>
        /// The caller's own input object; the adult IDs are written onto it, so the caller sees the
        /// filled values.
        /// </summary>
        CheckAdultTicketInput _inputCheckTreEm { get; set; }

        IPageDialogService _pageDialogService { get; set; }
        ICheckOutService _checkOutService { get; set; }


        private void btnThoat_Clicked(object sender, EventArgs e)
        {
            // Closes without touching the input, so no IDs are set.
            PopupNavigation.PopAsync(true);
        }

        /// <summary>
        /// Holds the last started check; OK starts a new one only when none exists or the previous
        /// one has completed, otherwise the press does nothing.
        /// </summary>
        System.Threading.Tasks.Task _task { get; set; }
        private async void btnOk_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtMaVeNguoiLon.Text) || (!string.IsNullOrEmpty(txtMaVeNguoiLon.Text) && txtMaVeNguoiLon.Text.Trim() == null))
            {
                await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"), TranslateExtension.GetStringTransplated("You_need_to_enter_an_adult_ticket_code"), "Đóng");
                return;
            }

            // The return code is required only while its row is shown, that is on a round trip
            // with at least one returning child.
            if (string.IsNullOrEmpty(txtMaVeNguoiLonChieuVe.Text) || (!string.IsNullOrEmpty(txtMaVeNguoiLonChieuVe.Text) && txtMaVeNguoiLonChieuVe.Text.Trim() == null))
            {
                if (StackChieuVe.IsVisible)
                {
                    await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"), TranslateExtension.GetStringTransplated("You_need_to_enter_the_return_ticket_adult_ticket_code"), "Đóng");
                    return;
                }
            }
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                try
                {
                    // long.Parse throws on text like "12a" or a value above long.MaxValue, which
                    // falls into the catch, shows the wrong-number alert and keeps the popup open.
                    _inputCheckTreEm.AdultTicketID = long.Parse(txtMaVeNguoiLon.Text);

                    if (StackChieuVe.IsVisible)
                    {
                        _inputCheckTreEm.ReturnAdultTicketID = long.Parse(txtMaVeNguoiLonChieuVe.Text);
                    }
                    // The check is started but not awaited, so the popup closes while it runs.
                    _task = _checkOutService.CheckAdultTicketAsync(_inputCheckTreEm);

                    PopupNavigation.PopAsync(true);
                }
                catch (Exception)
                {
                    await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"), TranslateExtension.GetStringTransplated("You_need_to_enter_the_correct_ticket_number"), "Đóng");
                    return;
                }
            }
        }
    }
}
