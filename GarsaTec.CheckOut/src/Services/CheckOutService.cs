/*
 * Sends checkout requests to the backend through DatabaseApiAdapter in two styles. The booking,
 * promotion, payment-method, status and adult-ticket methods each run on a worker thread and
 * publish one BackGrndMsg on their own Prism event. On success it carries a "Finish_…" tag and the
 * response data; on failure it carries "ERROR" and null. The per-user add, update and delete
 * methods are awaited directly, pass the stored user name and access token, and return an Id or a
 * flag instead of publishing. GetBookingInfosAsync alone keeps state between calls: a retry
 * counter that it spends while a booking's PDF is not ready.
 */
using Infra.Common.Events;
using GarsaTec.CheckOut.Adapter;
using GarsaTec.CheckOut.Events;
using GarsaTec.Common.Dto;
using GarsaTec.Common.Events;
using Prism.Events;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace GarsaTec.CheckOut.Services
{
    /// <summary>
    /// Calls the backend on a worker thread and reports each result by publishing a BackGrndMsg;
    /// callers learn of the result from the event, not from the returned task.
    /// </summary>
    public class CheckOutService : ICheckOutService
    {
        #region Var
        /// <summary>
        /// Each background method publishes to a separate event type, so a subscriber only hears
        /// about the call it subscribed to and must check the BackGrndMsg tag before using the
        /// payload.
        /// </summary>
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// One counter for the whole instance, so overlapping GetBookingInfosAsync calls draw on
        /// the same three retries.
        /// </summary>
        private int _countRetry;
        private ICheckOutDataService _dataService;
        #endregion

        #region Constructor
        public CheckOutService(IEventAggregator eventAggregator, ICheckOutDataService dataService)
        {
            _eventAggregator = eventAggregator;
            _dataService = dataService;
            // Passing false keeps lists stored by earlier sessions; each constructed service
            // starts its own five-second save timer through this call.
            _dataService.InitCacheData(false);
            // Retries of one GetBookingInfosAsync lookup; set back to three once the lookup
            // publishes its result, so each later lookup waits for its PDF again.
            _countRetry = 3;
        }
        #endregion

        #region Services

        public Task SaveBookingsAsync(SaveBookingInput input)
        {
            // The returned task completes once the event is published. If the adapter call throws,
            // the task faults and no event is published at all.
            return Task.Run(async () =>
            {
                var result = await DatabaseApiAdapter.SaveBookingsAsync(input, "");
                // StatusCode 0 with Data means the call went through; the Status inside Data then
                // tells success (1) from a backend error message.
                if (result.StatusCode == 0 && result.Data != null)
                {
                    if (result.Data.Status == 1)
                    {
                        // Only this success branch carries the response as payload; both error
                        // branches send null, so subscribers must not read the payload when the
                        // tag is "ERROR".
                        _eventAggregator.GetEvent<FinishSaveBookingEvent>().Publish(new BackGrndMsg("Finish_SaveBookings", "Lưu thông tin booking thành công", result.Data));
                    }
                    else
                    {
                        // The backend's own error text is passed on unchanged as the message.
                        _eventAggregator.GetEvent<FinishSaveBookingEvent>().Publish(new BackGrndMsg("ERROR", result.Data.ErrorMsg, null));
                    }
                }
                else
                {
                    _eventAggregator.GetEvent<FinishSaveBookingEvent>().Publish(new BackGrndMsg("ERROR", "Lưu thông tin booking lỗi!", null));

                }

                result = null;
            });
        }

        public Task GetKhuyenMaiOnlyAsync(InputKhuyenMaiOnly input)
        {
            return Task.Run(async () =>
            {
                var result = await DatabaseApiAdapter.GetKhuyenMaiOnlyAsync(input, "");
                if (result.StatusCode == 0 && result.Data != null)
                {
                    // A null promotion list still counts as success and is published with the rest
                    // of the data.
                    if (result.Data.CalcListKhuyenMai != null)
                    {
                        foreach (var item in result.Data.CalcListKhuyenMai)
                        {
                            // Gives every promotion a fresh Id on each fetch, so Ids are not
                            // stable across calls.
                            item.Id = Guid.NewGuid().ToString();
                        }
                    }
                    _eventAggregator.GetEvent<FinishGetKhuyenMaiOnlyEvent>().Publish(new BackGrndMsg("Finish_GetKhuyenMaiOnly", "Lấy thông tin khuyến mại thành công", result.Data));
                }
                else
                {
                    _eventAggregator.GetEvent<FinishGetKhuyenMaiOnlyEvent>().Publish(new BackGrndMsg("ERROR", "Lấy thông tin khuyến mại lỗi!", null));
                }

                result = null;
            });
        }

        /// <summary>
        /// Worked case: the counter starts at 3, and the backend keeps returning status 6 with an
        /// empty PDFUrl. The calls then run with the counter at 3, 2, 1 and 0, so there are four
        /// requests in a row with no delay between them. The fourth finds no retries left, resets
        /// the counter to 3 and publishes the data, even though it still has no PDF.
        /// </summary>
        public Task GetBookingInfosAsync(BookingInfoInput input)
        {
            return Task.Run(async () =>
            {
                var result = await DatabaseApiAdapter.GetBookingInfosAsync(input, "");
                if (result.StatusCode == 0 && result.Data != null)
                {
                    if (result.Data.BookingInfos != null)
                    {
                        // Only the first booking is checked; an empty list gives null, and the
                        // result is published without a retry.
                        var bookingInfo = result.Data.BookingInfos.FirstOrDefault();
                        if (bookingInfo != null)
                        {
                            // For status 5, 6 or 7 with no PDF URL yet, the call is repeated while
                            // retries remain, and only the last try publishes the event.
                            if (bookingInfo.Status == 5 || bookingInfo.Status == 6 || bookingInfo.Status == 7)
                            {
                                if (String.IsNullOrEmpty(bookingInfo.PDFUrl))
                                {
                                    if (_countRetry > 0)
                                    {
                                        _countRetry--;

                                        // The nested call is awaited and this run returns without
                                        // publishing. The outer task therefore completes only
                                        // after the innermost call has published, and exactly one
                                        // event is raised per lookup.
                                        await GetBookingInfosAsync(input);
                                        return;
                                    }
                                }
                            }
                        }

                    }
                    // The reset comes before the publish, so a subscriber that starts a new lookup
                    // straight from the event gets all three retries.
                    _countRetry = 3;
                    _eventAggregator.GetEvent<FinishGetBookingsEvent>().Publish(new BackGrndMsg("Finish_GetBookingInfos", "Lấy thông tin booking thành công", result.Data));
                }
                else
                {
                    // If a retry request fails, this branch publishes "ERROR" even though the
                    // earlier tries succeeded. The counter is reset here too, so the next lookup
                    // is not short of retries.
                    _countRetry = 3;
                    _eventAggregator.GetEvent<FinishGetBookingsEvent>().Publish(new BackGrndMsg("ERROR", "Lấy thông tin booking lỗi!", null));
                }

                result = null;
            });
        }

        public Task UpdatePaymentMethodAsync(UpdateBookingInput input)
        {
            return Task.Run(async () =>
            {
                var result = await DatabaseApiAdapter.UpdatePaymentMethodAsync(input, "");
                if (result.StatusCode == 0 && result.Data != null)
                {
                    if (result.Data.Status == 1)
                    {
                        _eventAggregator.GetEvent<FinishUpdatePaymentMethodEvent>().Publish(new BackGrndMsg("Finish_UpdatePaymentMethod", "Cập nhật trạng thái bookingcode thành công", result.Data));
                    }
                    else
                    {
                        _eventAggregator.GetEvent<FinishUpdatePaymentMethodEvent>().Publish(new BackGrndMsg("ERROR", result.Data.ErrorMsg, null));
                    }
                }
                else
                {
                    _eventAggregator.GetEvent<FinishUpdatePaymentMethodEvent>().Publish(new BackGrndMsg("ERROR", "Cập nhật phương thức thanh toán lỗi!", null));
                }

                result = null;
            });
        }

        public Task GetBookingStatusAsync(BookingStatusInput input)
        {
            return Task.Run(async () =>
            {
                var result = await DatabaseApiAdapter.GetBookingStatusAsync(input, "");
                // The Status inside Data is not inspected, so any response that has Data is
                // published as a success.
                if (result.StatusCode == 0 && result.Data != null)
                {
                    // Copies the requested code onto the result so subscribers can tell which
                    // booking the status belongs to.
                    result.Data.BookingCode = input.BookingCode;
                    _eventAggregator.GetEvent<FinishGetBookingStatusEvent>().Publish(new BackGrndMsg("Finish_GetBookingStatus", "Lấy trạng thái booking thành công", result.Data));
                }
                else
                {
                    _eventAggregator.GetEvent<FinishGetBookingStatusEvent>().Publish(new BackGrndMsg("ERROR", "Lấy thông tin trạng thái booking lỗi!", null));
                }

                result = null;
            });
        }

        public Task CheckAdultTicketAsync(CheckAdultTicketInput input)
        {
            return Task.Run(async () =>
            {
                var result = await DatabaseApiAdapter.CheckAdultTicketAsync(input, "");
                if (result.StatusCode == 0 && result.Data != null)
                {
                    // In this check Status 0 means success, unlike the other calls where 1 does.
                    if (result.Data.Status == 0)
                    {
                        // The message is the literal text "Null", not a null reference.
                        _eventAggregator.GetEvent<FinishCheckAdultTicketEvent>().Publish(new BackGrndMsg("Finish_CheckAdultTicketAsync", "Null", result.Data));
                    }
                    else
                    {
                        _eventAggregator.GetEvent<FinishCheckAdultTicketEvent>().Publish(new BackGrndMsg("ERROR", result.Data.ErrMsg, null));
                    }
                }
                else
                {
                    _eventAggregator.GetEvent<FinishCheckAdultTicketEvent>().Publish(new BackGrndMsg("ERROR", "Kiểm tra vé trẻ em lỗi!", null));
                }

                result = null;
            });
        }

        /// <summary>
        /// Returns the new record's Id, or 0 if the call failed.
        /// </summary>
        public async Task<long> AddCungChangByUserAsync(CungChangItem input)
        {
            // Unlike the background calls, this one passes the stored user name and AccessToken1
            // instead of an empty string. It publishes no event, and an exception from the adapter
            // reaches the awaiting caller.
            var result = await DatabaseApiAdapter.AddCungChangByUserAsync(input, Common.Helpers.Settings.Current.UserName, Common.Helpers.Settings.Current.AccessToken1);
            if (result.StatusCode == 0 && result.Data != null)
            {
                return result.Data.Id;
            }
            else
            {
                return 0;
            }
        }

        public async Task<long> UpdateThongTinNguoiDiTauByUserAsync(ThongTinNguoiDiTauItem input)
        {
            // Same pattern as AddCungChangByUserAsync: the updated record's Id on success, or 0
            // when the call fails or returns no data.
            var result = await DatabaseApiAdapter.UpdateThongTinNguoiDiTauByUserAsync(input, Common.Helpers.Settings.Current.UserName, Common.Helpers.Settings.Current.AccessToken1);
            if (result.StatusCode == 0 && result.Data != null)
            {
                return result.Data.Id;
            }
            else
            {
                return 0;
            }
        }

        public async Task<long> UpdateThongTinNguoiDatVeByUserAsync(ThongTinNguoiDatVeItem input)
        {
            // Uses the same credential source and the same 0-on-failure rule as the other per-user
            // updates.
            var result = await DatabaseApiAdapter.UpdateThongTinNguoiDatVeByUserAsync(input, Common.Helpers.Settings.Current.UserName, Common.Helpers.Settings.Current.AccessToken1);
            if (result.StatusCode == 0 && result.Data != null)
            {
                return result.Data.Id;
            }
            else
            {
                return 0;
            }
        }

        public async Task<long> UpdateThongTinHoaDonByUserAsync(ThongTinHoaDonItem input)
        {
            // Uses the same credential source and the same 0-on-failure rule as the other per-user
            // updates.
            var result = await DatabaseApiAdapter.UpdateThongTinHoaDonByUserAsync(input, Common.Helpers.Settings.Current.UserName, Common.Helpers.Settings.Current.AccessToken1);
            if (result.StatusCode == 0 && result.Data != null)
            {
                return result.Data.Id;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns false both when the call fails and when the backend reports it did not delete.
        /// </summary>
        public async Task<bool> DeleteThongTinNguoiDiTauByIDAsync(ThongTinNguoiDiTauItem input)
        {
            var result = await DatabaseApiAdapter.DeleteThongTinNguoiDiTauByTaiKhoanID(input, Common.Helpers.Settings.Current.UserName, Common.Helpers.Settings.Current.AccessToken1);

            if (result.StatusCode == 0 && result.Data != null)
            {
                // Passes on the backend's Successed flag as is; a reachable backend that reports
                // no deletion gives false, the same as a failed call.
                return result.Data.Successed;
            }
            else
            {
                return false;
            }
        }

        public async Task<bool> DeleteThongTinNguoiDatVeByIDAsync(ThongTinNguoiDatVeItem input)
        {
            // Same rule as DeleteThongTinNguoiDiTauByIDAsync: false covers both a failed call and
            // a deletion the backend did not perform.
            var result = await DatabaseApiAdapter.DeleteThongTinNguoiDatVeByTaiKhoanID(input, Common.Helpers.Settings.Current.UserName, Common.Helpers.Settings.Current.AccessToken1);

            if (result.StatusCode == 0 && result.Data != null)
            {
                return result.Data.Successed;
            }
            else
            {
                return false;
            }
        }

        public async Task<bool> DeleteThongTinHoaDonByIDAsync(ThongTinHoaDonItem input)
        {
            // Same rule as the other deletes: true only when the call succeeds and the backend
            // sets Successed.
            var result = await DatabaseApiAdapter.DeleteThongTinHoaDonByTaiKhoanID(input, Common.Helpers.Settings.Current.UserName, Common.Helpers.Settings.Current.AccessToken1);

            if (result.StatusCode == 0 && result.Data != null)
            {
                return result.Data.Successed;
            }
            else
            {
                return false;
            }
        }

        #endregion
    }
}
