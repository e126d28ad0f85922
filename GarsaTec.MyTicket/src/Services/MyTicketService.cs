/*
 * Runs ticket-booking requests through DatabaseApiAdapter and reports their outcomes to pages
 * through Prism events instead of return values. The five request methods each start a Task.Run,
 * await one adapter call and publish a BackGrndMsg whose first argument is a finish tag or
 * "ERROR". PDF tickets are handled in two steps: each ticket's PDFUrl is first refreshed from the
 * server's booking list, then the URL is passed to the platform IDownloader, whose completion
 * event leads into FinishDownLoadPDFFile. A batch download also starts a one-second timer that
 * polls the queued tickets' IsDownloadedPDF flags. Single downloads, the batch and the timer all
 * share _downloader, _timer and the same ticket objects.
 */
using Infra.Common.DTO;
using Infra.Common.DTO.Enums;
using Infra.Common.Events;
using Infra.Common.Form.Helpers;
using Infra.Common.Form.Services;
using GarsaTec.Common.Dto;
using GarsaTec.Common.Events;
using GarsaTec.Common.Helpers;
using GarsaTec.Common.Models;
using GarsaTec.MyTicket.Adapter;
using Prism.Events;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using IEventAggregator = Prism.Events.IEventAggregator;

namespace GarsaTec.MyTicket.Services
{
    public class MyTicketService : IMyTicketService
    {
        /// <summary>
        /// Publishes every outcome. Pages subscribe to the Finish* events to receive results.
        /// </summary>
        IEventAggregator _eventAggregator;
        IMyTicketDataService _dataService;
        /// <summary>
        /// Reassigned from DependencyService on every download and every existence check, so it
        /// holds whatever instance was resolved last.
        /// </summary>
        IDownloader _downloader;
        /// <summary>
        /// Holds the timer of the most recent batch only. FinishDownLoadPDFFile stops the timer
        /// held here when a batch ticket fails.
        /// </summary>
        System.Timers.Timer _timer;
        Task _task;

        public MyTicketService(IEventAggregator eventAggregator, IMyTicketDataService dataService)
        {
            _eventAggregator = eventAggregator;
            _dataService = dataService;
            // The data service's cache is initialised as soon as the service is constructed, with
            // the argument false.
            _dataService.InitCacheData(false);
        }

        /// <summary>
        /// The returned task completes after the event has been published. Callers that await it
        /// still read the booking data from the FinishGetBookingsEvent payload, not from the task.
        /// </summary>
        public Task GetBookingInfosAsync(BookingInfoInput input)
        {
            return Task.Run(async () =>
            {
                ResponseDetail<BookingInfoOutput> result = await DatabaseApiAdapter.GetBookingInfosAsync(input);
                // A call counts as successful only when StatusCode is Success and Data is
                // present; anything else publishes "ERROR" with no data.
                if ((result.StatusCode == StatusCodeEnum.Success) && (result.Data != null))
                {
                    // result.Data is passed as the message's third argument, so subscribers
                    // receive the BookingInfoOutput itself.
                    _eventAggregator.GetEvent<FinishGetBookingsEvent>().Publish(new BackGrndMsg("Finish_GetBookingInfos", "Get_information_about_successful_booking".GetStringTransplated(), result.Data));
                }
                else
                {
                    _eventAggregator.GetEvent<FinishGetBookingsEvent>().Publish(new BackGrndMsg("ERROR", "Get_error_booking_information".GetStringTransplated()));
                }
                result = null;
                return;
            });
        }

        /// <summary>
        /// Follows the same pattern as GetBookingInfosAsync, publishing on
        /// FinishGetBookingTraVeEvent.
        /// </summary>
        public Task GetBookingInfoTraVeAsync(BookingInfoInput input)
        {
            return Task.Run(async () =>
            {
                ResponseDetail<BookingInfoTraVeOutput> result = await DatabaseApiAdapter.GetBookingInfoTraVeAsync(input);
                // Success requires both a Success status code and non-null Data. Any other
                // response publishes "ERROR" with no payload.
                if ((result.StatusCode == StatusCodeEnum.Success) && (result.Data != null))
                {
                    _eventAggregator.GetEvent<FinishGetBookingTraVeEvent>().Publish(new BackGrndMsg("Finish_GetBookingInfoTraVe", "Get_information_about_successful_booking_and_payment".GetStringTransplated(), result.Data));
                }
                else
                {
                    _eventAggregator.GetEvent<FinishGetBookingTraVeEvent>().Publish(new BackGrndMsg("ERROR", "Get_information_about_booking_and_returning_error_tickets".GetStringTransplated()));
                }
                result = null;
                return;
            });
        }

        /// <summary>
        /// Publishes the created request's output on FinishTaoYeuCauTraVeEvent, or "ERROR" with no
        /// payload.
        /// </summary>
        public Task TaoYeuCauTraVeAsync(YeuCauTraVeInput input)
        {
            return Task.Run(async () =>
            {
                ResponseDetail<YeuCauTraVeOutput> result = await DatabaseApiAdapter.TaoYeuCauTraVeAsync(input);
                if ((result.StatusCode == StatusCodeEnum.Success) && (result.Data != null))
                {
                    _eventAggregator.GetEvent<FinishTaoYeuCauTraVeEvent>().Publish(new BackGrndMsg("Finish_TaoYeuCauTraVeAsync", "Get_information_to_create_successful_ticket_payment".GetStringTransplated(), result.Data));
                }
                else
                {
                    _eventAggregator.GetEvent<FinishTaoYeuCauTraVeEvent>().Publish(new BackGrndMsg("ERROR", "Make_a_request_to_return_an_error_ticket".GetStringTransplated()));
                }
                result = null;
                return;
            });
        }

        /// <summary>
        /// Publishes the confirmation output on FinishConfirmRequestTraVeEvent, or "ERROR" with no
        /// payload.
        /// </summary>
        public Task ConfirmRequestTraVeAsync(ConfirmRequestTraVeInput input)
        {
            return Task.Run(async () =>
            {
                ResponseDetail<ConfirmRequestTraVeOutput> result = await DatabaseApiAdapter.ConfirmRequestTraVeAsync(input);
                if ((result.StatusCode == StatusCodeEnum.Success) && (result.Data != null))
                {
                    _eventAggregator.GetEvent<FinishConfirmRequestTraVeEvent>().Publish(new BackGrndMsg("Finish_ConfirmRequestTraVeAsync", "Successful_ticket_return".GetStringTransplated(), result.Data));
                }
                else
                {
                    _eventAggregator.GetEvent<FinishConfirmRequestTraVeEvent>().Publish(new BackGrndMsg("ERROR", "Return_the_error_ticket".GetStringTransplated()));
                }
                result = null;
                return;
            });
        }

        public Task UpdatePaymentMethodAsync(UpdateBookingInput input)
        {
            return Task.Run(async () =>
            {
                ResponseDetail<UpdateBookingOutput> result = await DatabaseApiAdapter.UpdatePaymentMethodAsync(input);
                if ((result.StatusCode == StatusCodeEnum.Success) && (result.Data != null))
                {
                    // A successful call can still carry a rejected update. For example, if
                    // Data.Status is 0, "ERROR" is published together with result.Data so the
                    // subscriber can inspect it. Only a failed call publishes "ERROR" without
                    // data.
                    if (result.Data.Status == 1)
                    {
                        _eventAggregator.GetEvent<FinishUpdatePaymentMethodEvent>().Publish(new BackGrndMsg("Finish_UpdatePaymentMethod", "Successfully_updated_bookingcode_status".GetStringTransplated(), result.Data));
                    }
                    else
                    {
                        _eventAggregator.GetEvent<FinishUpdatePaymentMethodEvent>().Publish(new BackGrndMsg("ERROR", "Update_error_payment_method".GetStringTransplated(), result.Data));
                    }
                }
                else
                {
                    _eventAggregator.GetEvent<FinishUpdatePaymentMethodEvent>().Publish(new BackGrndMsg("ERROR", "Update_error_payment_method".GetStringTransplated()));
                }
                result = null;
                return;
            });
        }

        /// <summary>
        /// Returns null when the call fails, so callers keep the status they already have instead
        /// of taking the empty status (unpaid) as the answer.
        /// </summary>
        public async Task<BookingStatusOutput> GetBookingStatusAsync(BookingStatusInput input)
        {
            // No Task.Run is used here, so the caller awaits the adapter call directly and
            // receives the data as the return value.
            ResponseDetail<BookingStatusOutput> result = await DatabaseApiAdapter.GetBookingStatusAsync(input);
            if ((result.StatusCode == StatusCodeEnum.Success) && (result.Data != null))
            {
                return result.Data;
            }
            return null;
        }

        /// <summary>
        /// Publishes only errors itself; success is reported from FinishDownLoadPDFFile. When
        /// isDownLoadAll is true, the caller has already refreshed PDFUrl, so the server lookup
        /// below is skipped.
        /// </summary>
        public Task DownloadPDFFile(BookingInfoItem ve, bool isDownLoadAll, BookingInfo booking)
        {
            return Task.Run(async () =>
            {
                if (!isDownLoadAll)
                {
                    // Fetches the booking again with the stored booking code, mobile and email, so
                    // the URL used is the server's current one and not a cached copy.
                    ResponseDetail<BookingInfoOutput> result = await DatabaseApiAdapter.GetBookingInfosAsync(new BookingInfoInput {  bookingCode = booking.BookingPerson.BookingCode, mobile = booking.BookingPerson.Mobile, email = booking.BookingPerson.Email});
                    if ((result.StatusCode == StatusCodeEnum.Success) && (result.Data != null) && (result.Data.BookingInfos != null))
                    {
                        // Matches by TicketId and takes the first match. If the server ticket has
                        // no URL yet, ve.PDFUrl is left unchanged and the download is abandoned.
                        BookingInfoItem serverTicket = result.Data.BookingInfos.Where(x => x.TicketId == ve.TicketId).FirstOrDefault();
                        if (serverTicket != null && !string.IsNullOrEmpty(serverTicket.PDFUrl))
                            ve.PDFUrl = serverTicket.PDFUrl;
                        else
                        {
                            HideProgressBar(ve);
                            _eventAggregator.GetEvent<FinishDownLoadPDFEvent>().Publish(new BackGrndMsg("ERROR", "Waiting_for_ticket_issuance_please_wait_for_the_ticket_re-download_5_minutes_or_contact_the_operator_for_support".GetStringTransplated()));
                            return;
                        }
                    }
                    else
                    {
                        HideProgressBar(ve);
                        _eventAggregator.GetEvent<FinishDownLoadPDFEvent>().Publish(new BackGrndMsg("ERROR", "Waiting_for_ticket_issuance_please_wait_for_the_ticket_re-download_5_minutes_or_contact_the_operator_for_support".GetStringTransplated()));
                        return;
                    }
                }

                // In batch mode, DownloadPDFFileAll only queues tickets with a non-empty PDFUrl,
                // so this else branch is reached only through the single-ticket path or a null
                // ticket.
                if (ve != null && !string.IsNullOrEmpty(ve.PDFUrl))
                {
                    IDownloader downloader = DependencyService.Get<IDownloader>();
                    _downloader = downloader;
                    if (downloader != null)
                    {
                        // The downloader is shared by every download, so each ticket's handlers
                        // answer only for its own file and are removed once it is done; otherwise
                        // a later download would run them again.
                        string fileName = ve.TicketId.ToString();
                        // Declared as null first so the lambda assigned below can refer to itself
                        // when it unsubscribes.
                        EventHandler<FileDownloadEventArgs> onDownloaded = null;
                        EventHandler<FileDownloadProgressEventArgs> onProgress = (object s, FileDownloadProgressEventArgs e) =>
                        {
                            if (e.FileName == fileName)
                                FinishFileDownloadedProgress(s, e, ve);
                        };
                        onDownloaded = (object s, FileDownloadEventArgs e) =>
                        {
                            if (e.FileName != fileName)
                                return;
                            downloader.OnFileDownloaded -= onDownloaded;
                            downloader.OnFileDownloadedProgress -= onProgress;
                            // Handlers are removed before the result is processed, so no later
                            // download's event can reach this ticket.
                            FinishDownLoadPDFFile(s, e, ve, isDownLoadAll);
                        };
                        downloader.OnFileDownloaded += onDownloaded;
                        downloader.OnFileDownloadedProgress += onProgress;
                        // The outcome arrives through OnFileDownloaded and is then handled by
                        // FinishDownLoadPDFFile.
                        downloader.DownloadFileToAlbum(ve.PDFUrl, fileName);
                    }
                }
                else
                {
                    HideProgressBar(ve);
                    _eventAggregator.GetEvent<FinishDownLoadPDFEvent>().Publish(new BackGrndMsg("ERROR", "Waiting_for_ticket_issuance_please_wait_for_the_ticket_re-download_5_minutes_or_contact_the_operator_for_support".GetStringTransplated()));
                }
            });
        }

        /// <summary>
        /// Declared async void, so callers cannot await it. The batch outcome is reported only
        /// through FinishDownLoadPDFAllEvent, either from timer_Tick or from FinishDownLoadPDFFile.
        /// </summary>
        public async void DownloadPDFFileAll(BookingInfo booking)
        {
            // Collects the tickets that the timer will watch. Only tickets added here take part in
            // the completion check.
            ObservableCollection<BookingInfoItem> dsVe = new ObservableCollection<BookingInfoItem>();

            ResponseDetail<BookingInfoOutput> result = await DatabaseApiAdapter.GetBookingInfosAsync(new BookingInfoInput { bookingCode = booking.BookingPerson.BookingCode, mobile = booking.BookingPerson.Mobile, email = booking.BookingPerson.Email });
            if ((result.StatusCode == StatusCodeEnum.Success) && (result.Data != null) && (result.Data.BookingInfos != null))
            {
                // VeChieuDi and VeChieuVe are processed identically, and either list may be null.
                if (booking.VeChieuDi != null && booking.VeChieuDi.DanhSachVe != null)
                {
                    foreach (var ve in booking.VeChieuDi.DanhSachVe)
                    {
                        // Cancelled tickets are not refreshed. A non-cancelled ticket that the
                        // server lists without a URL keeps its local PDFUrl, and it is still
                        // queued if that URL is non-empty.
                        if (ve.Status != (int)BookingInfoStatusEnum.Cancel)
                        {
                            BookingInfoItem serverTicket = result.Data.BookingInfos.Where(x => x.TicketId == ve.TicketId).FirstOrDefault();
                            if (serverTicket != null && !string.IsNullOrEmpty(serverTicket.PDFUrl))
                                ve.PDFUrl = serverTicket.PDFUrl;
                        }
                        // Tickets with status 14 or with no PDFUrl, after the server's URL was
                        // taken, are left out of the batch, so they never hold back the
                        // completion check in timer_Tick.
                        if (ve.Status != (int)BookingInfoStatusEnum.Cancel && !string.IsNullOrEmpty(ve.PDFUrl))
                        {
                            dsVe.Add(ve);
                        }
                    }
                }

                if (booking.VeChieuVe != null && booking.VeChieuVe.DanhSachVe != null)
                {
                    foreach (var ve in booking.VeChieuVe.DanhSachVe)
                    {
                        if (ve.Status != (int)BookingInfoStatusEnum.Cancel)
                        {
                            BookingInfoItem serverTicket = result.Data.BookingInfos.Where(x => x.TicketId == ve.TicketId).FirstOrDefault();
                            if (serverTicket != null && !string.IsNullOrEmpty(serverTicket.PDFUrl))
                                ve.PDFUrl = serverTicket.PDFUrl;
                        }
                        if (ve.Status != (int)BookingInfoStatusEnum.Cancel && !string.IsNullOrEmpty(ve.PDFUrl))
                        {
                            dsVe.Add(ve);
                        }
                    }
                }
            }
            else
            {
                // If the booking cannot be fetched, nothing is queued, no timer starts and no
                // flags change.
                _eventAggregator.GetEvent<FinishDownLoadPDFAllEvent>().Publish(new BackGrndMsg("ERROR", "Waiting_for_ticket_issuance_please_wait_for_the_ticket_re-download_5_minutes_or_contact_the_operator_for_support".GetStringTransplated()));
                return;
            }

            // When no ticket qualifies, no timer is created and no event is published.
            if (dsVe.Count > 0)
            {
                // The timer starts before the downloads do. Elapsed runs on a thread-pool thread,
                // and the lambda captures this batch's booking code and list, so each batch's
                // timer checks its own tickets.
                _timer = new System.Timers.Timer();
                _timer.Elapsed += (object s, System.Timers.ElapsedEventArgs e) => timer_Tick(s, e, booking.BookingPerson.BookingCode, dsVe);
                _timer.Interval = 1000.0;
                _timer.Enabled = true;
                _timer.Start();

                foreach (var ve in dsVe)
                {
                    // Resetting IsDownloadedPDF to false for every queued ticket means even
                    // previously downloaded tickets must finish again before timer_Tick reports
                    // success.
                    ve.IsShowProgressBar = true;
                    ve.IsDownloadedPDF = false;
                    ve.RaisePropertyChange("IsShowProgressBar");
                    ve.RaisePropertyChange("IsDownloadedPDF");
                    // IsNotDownloadedPDF and TaiVeText are raised by name as well, since they are
                    // not set here but appear to depend on the flags above.
                    ve.RaisePropertyChange("IsNotDownloadedPDF");
                    ve.RaisePropertyChange("TaiVeText");
                    // Tickets are started one after another. Passing true skips the server lookup
                    // and suppresses the per-ticket open and success event.
                    await DownloadPDFFile(ve, true, booking);
                }
                // Called once, after the last DownloadPDFFile task has completed, so the refreshed
                // PDFUrl values and flags are already set on the ticket objects.
                _dataService.SaveListBookings();
            }
        }

        /// <summary>
        /// Opens the file saved under the ticket's TicketId. If no preview service is registered,
        /// nothing happens and no event is published.
        /// </summary>
        public void OpenPDFFile(BookingInfoItem ve)
        {
            IPreviewDocumentsService previewDocuments = DependencyService.Get<IPreviewDocumentsService>();
            if (previewDocuments != null)
            {
                if (this.CheckExistsPdfFile(ve))
                {
                    previewDocuments.OpenFilePDF(ve.TicketId.ToString());
                }
                else
                {
                    _eventAggregator.GetEvent<FinishOpenPDFEvent>().Publish(new BackGrndMsg("ERROR", "The_ticket_does_not_exist_or_has_been_deleted".GetStringTransplated()));
                }
            }
        }

        /// <summary>
        /// Returns false when no IDownloader is registered, so a missing platform service looks the
        /// same as a missing file.
        /// </summary>
        public bool CheckExistsPdfFile(BookingInfoItem ve)
        {
            _downloader = DependencyService.Get<IDownloader>();
            if (_downloader != null)
            {
                return _downloader.CheckExistsFilePDF(ve.TicketId.ToString());
            }
            return false;
        }

        /// <summary>
        /// Handles the downloader's result for one ticket. A saved file that is also found on disk
        /// counts as success; a saved file that cannot be found, or an unsaved file, counts as
        /// failure.
        /// </summary>
        void FinishDownLoadPDFFile(object sender, FileDownloadEventArgs e, BookingInfoItem ve, bool isDownLoadAll)
        {
            if (e.FileSaved == true)
            {
                // FileSaved alone is not trusted. The file must also be found under the TicketId
                // name.
                if(CheckExistsPdfFile(ve))
                {
                    ve.IsDownloadedPDF = true;
                    ve.IsShowProgressBar = false;
                    // In batch mode, success only sets IsDownloadedPDF. timer_Tick notices the
                    // flag and publishes the batch result.
                    if (isDownLoadAll == false)
                    {
                        ve.RaiseObjChange();
                        // The file is opened automatically only while _task is null or completed.
                        if(_task == null || (_task != null && _task.IsCompleted))
                        {
                            OpenPDFFile(ve);
                        }
                        
                        // A single-ticket success carries no message text, only the booking code.
                        _eventAggregator.GetEvent<FinishDownLoadPDFEvent>().Publish(new BackGrndMsg("SUCCESS", null, ve.BookingCode));
                    }
                }
                else
                {
                    ve.IsDownloadedPDF = false;
                    ve.IsShowProgressBar = false;
                    if (isDownLoadAll == true)
                    {
                        // A failure stops the current batch timer, so this error is the last word
                        // on the batch and timer_Tick will not report success.
                        _timer.Stop();
                        _eventAggregator.GetEvent<FinishDownLoadPDFAllEvent>().Publish(new BackGrndMsg("ERROR", "The_tickets_in_the_booking_code".GetStringTransplated() + " " + ve.BookingCode + " " + "the_download_has_an_error_Reload".GetStringTransplated(), ve.BookingCode));
                    }
                    else
                    {
                        _eventAggregator.GetEvent<FinishDownLoadPDFEvent>().Publish(new BackGrndMsg("ERROR", "File_download_failed_Reload_tickets".GetStringTransplated()));
                    }
                }
            }
            else
            {
                ve.IsDownloadedPDF = false;
                ve.IsShowProgressBar = false;
                ve.RaiseObjChange();
                if (isDownLoadAll == true)
                {
                    _timer.Stop();
                    // The event's FilePath is passed as the message text for an unsaved file.
                    _eventAggregator.GetEvent<FinishDownLoadPDFAllEvent>().Publish(new BackGrndMsg("ERROR", e.FilePath));
                }
                else
                {
                    _eventAggregator.GetEvent<FinishDownLoadPDFEvent>().Publish(new BackGrndMsg("ERROR", e.FilePath));
                }
            }
        }

        /// <summary>
        /// Hides the spinner the page showed for a single download that cannot start.
        /// </summary>
        void HideProgressBar(BookingInfoItem ve)
        {
            // Null-safe because DownloadPDFFile reaches this method before it checks ve for null.
            if (ve != null)
            {
                ve.IsShowProgressBar = false;
                ve.RaisePropertyChange(nameof(ve.IsShowProgressBar));
            }
        }

        void FinishFileDownloadedProgress(object sender, FileDownloadProgressEventArgs e, BookingInfoItem ve)
        {
            int progress = e.ProgressPercentage;
        }

        /// <summary>
        /// Runs on a thread-pool thread once a second. It publishes success once no queued ticket
        /// is still marked as not downloaded, then stops the timer that ticked (the batch's own: a
        /// later batch has replaced _timer); until then each tick does nothing.
        /// </summary>
        void timer_Tick(object sender, EventArgs e, string bookingCode, ObservableCollection<BookingInfoItem> dsVe)
        {
            // Example: with three queued tickets, two true and one still false, nothing happens.
            // On the first tick after the third is set true, SUCCESS is published with the booking
            // code.
            var notDownloaded = dsVe.Where(x => x.IsDownloadedPDF == false).FirstOrDefault();
            if (notDownloaded == null)
            {
                _eventAggregator.GetEvent<FinishDownLoadPDFAllEvent>().Publish(new BackGrndMsg("SUCCESS", "The_tickets_in_the_booking_code".GetStringTransplated() + " " + bookingCode + " " + "downloaded_successfully_Click_on_the_ticket_to_see_details".GetStringTransplated(), bookingCode));
                ((System.Timers.Timer)sender).Stop();
            }
        }

        /// <summary>
        /// Uses the current user name and token from Settings. Returns true only when StatusCode is
        /// Success, Data is present and Data.Successed is set.
        /// </summary>
        public async Task<bool> DeleteBookingByTaiKhoanIDAsync(BookingCodeItem input)
        {
            // The booking code item is sent together with the stored credentials, and the call
            // result is not published as an event.
            ResponseDetail<UpdateDataByUserOutput> result = await DatabaseApiAdapter.DeleteBookingByTaiKhoanID(input, Settings.Current.UserName, Settings.Current.AccessToken1);
            return (result.StatusCode == StatusCodeEnum.Success) && (result.Data != null) && (result.Data.Successed);
        }
    }
}
