/*
 * Shows a receipt popup for returned tickets. The constructor collects the tickets marked
 * IsCheckedTraVe from the outbound and return legs of the booking and binds them to the list. It
 * then fills the labels with the booking's totals, the record number, the person's name, the time
 * and a translated refund message. The close button pops the top popup from PopupNavigation with
 * animation. Both list handlers clear the selection and turn selection off.
 */
using System;
using Infra.Common.Form.Helpers;
using GarsaTec.Common.Models;
using System.Collections.ObjectModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GarsaTec.Common;
using GarsaTec.Common.ServiceGate;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace GarsaTec.MyTicket.Controls.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChungTuTraVePopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Holds only the checked tickets from both legs and is the list's items source.
        /// </summary>
        ObservableCollection<VeBan> _danhSachVe;

        // The named views; InitializeComponent builds them.
        PopupPage chungtutrave;
        Span lblMaBBTraVe;
        Span lblNguoiTra;
        Span lblNgayTra;
        Label lblThongTinTraVe;
        Label lblTongTien;
        Label lblTongLePhi;
        Label lblTongTienTra;
        Label lblThongBao;
        ListView lvVeTra;

        public ChungTuTraVePopup(BookingInfoTraVe booking, int maBBTraVe, string nguoiTra, DateTime ngayTra)
        {
            // Must run first, because the named views stay null until it does and every assignment
            // to them below would throw.
            InitializeComponent();
            BookingTraVe = booking;

            _danhSachVe = new ObservableCollection<VeBan>();
            // Outbound tickets come before return tickets. A null leg or a null ticket list is
            // skipped, so with no checked tickets the list shows empty.
            if (BookingTraVe.VeChieuDi != null && BookingTraVe.VeChieuDi.DanhSachVe != null)
                foreach (VeBan ve in BookingTraVe.VeChieuDi.DanhSachVe)
                    if (ve.IsCheckedTraVe)
                        _danhSachVe.Add(ve);
            if (BookingTraVe.VeChieuVe != null && BookingTraVe.VeChieuVe.DanhSachVe != null)
                foreach (VeBan ve in BookingTraVe.VeChieuVe.DanhSachVe)
                    if (ve.IsCheckedTraVe)
                        _danhSachVe.Add(ve);

            lvVeTra.ItemsSource = _danhSachVe;
            lblTongTien.Text = BookingTraVe.TongTienVeText;
            lblTongLePhi.Text = BookingTraVe.TongLePhiText;
            lblTongTienTra.Text = BookingTraVe.TongTienTraText;
            lblMaBBTraVe.Text = maBBTraVe.ToString();
            lblNguoiTra.Text = nguoiTra;
            // In a custom format, "/" and ":" take the current culture's date and time separators.
            // The server sends the time in UTC, like its other times, so it is shown in local time.
            lblNgayTra.Text = ngayTra.ToLocalTime().ToString("HH:mm dd/MM/yyyy");
            // Joins the translated "Refund_amount" text, the refund total and the translated
            // notice, with single spaces between them.
            lblThongBao.Text = "Refund_amount".GetStringTransplated() + " " + BookingTraVe.TongTienTraText
                + " " + "Message_notify_return_ticket".GetStringTransplated();
        }

        public BookingInfoTraVe BookingTraVe { get; set; }

        async void ImageButton_Clicked(System.Object sender, System.EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }

        /// <summary>
        /// Setting SelectedItem to null raises this event again with a null item. The handler then
        /// sets null once more, which changes nothing, so it stops there.
        /// </summary>
        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }
    }
}
