/*
 * Shows the outcome of a payment as a popup: the constructor fills the booking code, payment id
 * and total, then picks the title, icon, colour and description text by isSuccess. Each button
 * publishes a MessagingCenter message with this popup as sender and a null payload, then closes
 * every open popup, leaving the follow-up to subscribers.
 */
using Infra.Common.Form.Helpers;
using Prism.Services;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.CheckOut.Controls.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KetQuaThanhToan : Rg.Plugins.Popup.Pages.PopupPage
    {
        public KetQuaThanhToan(bool isSuccess, bool isFromVeCuaToi, string bookingCode, long paymentid, string tongTienText, IPageDialogService pageDialogService)
        {
            InitializeComponent();


            lblBookingCode.Text = bookingCode;
            btnOk.Text = @"Go_to_my_ticket".GetStringTransplated();
            lblPaymentId.Text = paymentid.ToString();
            lblTongTien.Text = tongTienText;

            // Only the failure case can offer a retry, and only when isFromVeCuaToi is true.
            if (!isSuccess)
            {
                btnThanhToanLai.Text = @"Pay_back".GetStringTransplated();
                btnThanhToanLai.IsVisible = isFromVeCuaToi;

                lblKetQuaTT.Text = @"Transaction_failed".GetStringTransplated();

                lblIcon.Text = "\uf057";
                lblIcon.TextColor = Xamarin.Forms.Color.DarkGray;


                lblMoTa.Text = @"The_transaction_is_canceled_or_error_at_the_payment_gateway".GetStringTransplated() + "\n"
                    + @"To_pay_back_go_to_my_ticket_then_hit_pay_for_the_above_booking_code".GetStringTransplated();

            }
            else
            {
                // On success the retry button is hidden whatever isFromVeCuaToi says.
                btnThanhToanLai.IsVisible = false;

                lblKetQuaTT.Text = @"Successful_transaction".GetStringTransplated();

                lblIcon.Text = "\uf058";
                lblIcon.TextColor = Xamarin.Forms.Color.FromRgb(194, 232, 255);

                lblMoTa.Text = @"Thank_you_for_using_the_passenger_transport_service_of_PelneRia".GetStringTransplated() + "\n"
                   + @"You_have_successfully_purchased_tickets_with_the_details_as_below".GetStringTransplated();
            }


            _pageDialogService = pageDialogService;

        }

        private IPageDialogService _pageDialogService { get; set; }

        async void Button_Clicked(object sender, EventArgs e)
        {
            // The message goes out before the popups close, so subscribers to "backvecuatoi" run
            // while this page is still on the popup stack.
            MessagingCenter.Send<KetQuaThanhToan, string>(this, "backvecuatoi", null);
            // PopAllAsync clears the whole popup stack, not just this page.
            await PopupNavigation.Instance.PopAllAsync();
        }

        async void btnThanhToanLai_Clicked(object sender, EventArgs e)
        {
            // Subscribers to "thanhtoanlai" handle the retry; this page starts nothing itself.
            MessagingCenter.Send<KetQuaThanhToan, string>(this, "thanhtoanlai", null);
            await PopupNavigation.Instance.PopAllAsync();
        }


    }
}
