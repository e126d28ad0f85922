/*
 * Shows a menu of actions for one booking and runs the chosen one. The constructor always adds a
 * copy-code item and, for paid bookings only, adds reload, invoice and cancellation items,
 * resizing the menu to fit. Selecting an item clears the selection, runs the action matching the
 * item's Key, then closes the popup. Reloading re-fetches the booking and copies fresh PDF URLs
 * onto the outgoing and return tickets. The reload, invoice and cancellation actions end by
 * broadcasting the booking through MessagingCenter for subscribers to handle.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

using Infra.Common.Form.Helpers;
using GarsaTec.Common.Models;
using GarsaTec.MyTicket.Adapter;
using GarsaTec.MyTicket.Models;
using GarsaTec.MyTicket.Services;
using Plugin.Toast;
using Prism.Navigation;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.MyTicket.Controls.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuBookingPopup : PopupPage
    {
        /// <summary>
        /// Bound to the list; each item's Key picks a case in ListView_ItemSelected, so keys added
        /// here must match those cases.
        /// </summary>
        public ObservableCollection<MenuPopup> DanhSachMenu { get; set; }
        public BookingInfo _bookingInfo { get; set; }
        private INavigationService _navigationService { get; set; }
        private IMyTicketService _myTicketServices { get; set; }

        public MenuBookingPopup(BookingInfo booking, IMyTicketService myTicketServices, INavigationService navigationService)
        {
            InitializeComponent();

            _bookingInfo = booking;
            _myTicketServices = myTicketServices;
            _navigationService = navigationService;
            // A height of 120 fits the single copy item; it is raised to 320 when the three
            // paid-booking items are added.
            menu.HeightRequest = 120;
            DanhSachMenu = new ObservableCollection<MenuPopup>();
            DanhSachMenu.Add(new MenuPopup() { Key = 1, Name = "Copy_booking".GetStringTransplated() });
            // Any status other than Paid shows only the copy item.
            if (_bookingInfo.Status == (int)BookingStatus.Paid)
            {
                DanhSachMenu.Add(new MenuPopup() { Key = 2, Name = "Reload_tickets".GetStringTransplated() });
                DanhSachMenu.Add(new MenuPopup() { Key = 3, Name = "Get_invoice".GetStringTransplated() });
                DanhSachMenu.Add(new MenuPopup() { Key = 4, Name = "Ticket_cancellation".GetStringTransplated(), Description = "TraVe_info".GetStringTransplated() });
                menu.HeightRequest = 320;
            }
            lvDanhSach.ItemsSource = DanhSachMenu;
            // Reads BookingPerson.BookingCode, so booking and its BookingPerson must not be null
            // here.
            lblTieuDe.Text = "Booking_code".GetStringTransplated() + " " + _bookingInfo.BookingPerson.BookingCode;
        }

        /// <summary>
        /// After a tap, clears the selected row and switches the list's selection mode to None.
        /// </summary>
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }

        private async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The item is captured before SelectedItem is cleared, because clearing it raises this
            // handler again with a null item, which the null check below ignores.
            var listView = (sender as ListView);
            var selected = listView.SelectedItem;
            listView.SelectedItem = null;
            listView.SelectionMode = ListViewSelectionMode.None;
            if (selected != null)
            {
                MenuPopup menuItem = (MenuPopup)selected;
                if (menuItem != null)
                {
                    switch (menuItem.Key)
                    {
                        case 1:
                            DependencyService.Get<Infra.Common.Services.IClipboardService>()?.CopyToClipboard(_bookingInfo.BookingPerson.BookingCode);
                            CrossToastPopUp.Current.ShowToastMessage("Booking_has_been_copied".GetStringTransplated());
                            break;
                        case 2:
                            // Looks the booking up again by code, email and mobile to get current
                            // ticket data.
                            var data = await DatabaseApiAdapter.GetBookingInfosAsync(new Common.Dto.BookingInfoInput { bookingCode = _bookingInfo.BookingPerson.BookingCode, email = _bookingInfo.BookingPerson.Email, mobile = _bookingInfo.BookingPerson.Mobile });
                            // Tickets change only on a successful response that carries a booking
                            // list; otherwise the download message below still goes out with the
                            // existing URLs.
                            if (data.StatusCode == Infra.Common.DTO.Enums.StatusCodeEnum.Success && data.Data != null && data.Data.BookingInfos != null)
                            {

                                if (_bookingInfo.VeChieuDi != null && _bookingInfo.VeChieuDi.DanhSachVe != null)
                                {
                                    foreach (var ve in _bookingInfo.VeChieuDi.DanhSachVe)
                                    {
                                        // Cancelled tickets are skipped; others are matched by
                                        // TicketId, and a missing match or an empty PDFUrl leaves
                                        // the old URL, e.g. a ticket whose id is absent from the
                                        // response keeps its URL.
                                        if (ve.Status != (int)GarsaTec.Common.Models.BookingInfoStatusEnum.Cancel)
                                        {
                                            var newVe = data.Data.BookingInfos.Where(x => x.TicketId == ve.TicketId).FirstOrDefault();
                                            if (newVe != null && !string.IsNullOrEmpty(newVe.PDFUrl))
                                            {
                                                ve.PDFUrl = newVe.PDFUrl;
                                                // Notifies bindings that the ticket's URL changed.
                                                ve.RaiseObjChange();
                                            }
                                        }
                                    }
                                }
                                if (_bookingInfo.VeChieuVe != null && _bookingInfo.VeChieuVe.DanhSachVe != null)
                                {
                                    foreach (var ve in _bookingInfo.VeChieuVe.DanhSachVe)
                                    {
                                        if (ve.Status != (int)GarsaTec.Common.Models.BookingInfoStatusEnum.Cancel)
                                        {
                                            var newVe = data.Data.BookingInfos.Where(x => x.TicketId == ve.TicketId).FirstOrDefault();
                                            if (newVe != null && !string.IsNullOrEmpty(newVe.PDFUrl))
                                            {
                                                ve.PDFUrl = newVe.PDFUrl;
                                                ve.RaiseObjChange();
                                            }
                                        }
                                    }
                                }
                            }
                            // Sent for every reload, whether or not any URL was refreshed.
                            MessagingCenter.Send(this, "booking_download", _bookingInfo);
                            break;
                        case 3:
                            MessagingCenter.Send(this, "layhoadon", _bookingInfo);
                            break;
                        case 4:
                            // Cancellation needs the booker's email; without one an alert shows
                            // the cancellation info text and no message is sent.
                            if(!string.IsNullOrEmpty(_bookingInfo.BookingPerson.Email))
                            {
                                MessagingCenter.Send(this, "thongtintrave", _bookingInfo);
                            }
                            else
                            {
                                await DisplayAlert("Notification".GetStringTransplated(), "TraVe_info".GetStringTransplated(), "Close".GetStringTransplated());
                            }
                            break;
                        default:
                            break;
                    }
                    // The popup closes after every handled item, including unknown keys, and only
                    // after any alert has been dismissed.
                    await PopupNavigation.Instance.PopAsync(true);
                }
            }
        }

        private async void ImageButton_Clicked(object sender, EventArgs e)
        {
            // The close button dismisses the popup with animation.
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
