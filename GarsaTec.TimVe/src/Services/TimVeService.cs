/*
 * Runs the ticket search flow against DatabaseApiAdapter on pool threads and reports outcomes
 * through Prism events rather than through the returned Task, which only signals completion. Each
 * request method awaits one adapter call and requires StatusCode 0 with non-null Data. It then
 * reshapes or marks the data and publishes one BackGrndMsg, tagged either with a finish name or
 * with "ERROR". Subscribers must be attached before a call starts, since the event is the only
 * carrier of the data. The price-range method instead writes a text property on the seat group and
 * raises its change notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Events;
using GarsaTec.TimVe.Adapter;
using Infra.Common.Events;
using GarsaTec.Common.Dto;
using GarsaTec.Common.Models;
using GarsaTec.TimVe.Events;
using System.Collections.ObjectModel;
using GarsaTec.Common.Helpers;
using Infra.Common.Form.Helpers;

namespace GarsaTec.TimVe.Services
{
    public class TimVeService : ITimVeService
    {
        /// <summary>
        /// Shared by every method: each completion goes out through it, so the service keeps no
        /// result fields of its own.
        /// </summary>
        IEventAggregator _eventAggregator;
        /// <summary>
        /// Pause in milliseconds, applied only by GetDSTauAsync and XinVeAsync, after the data is
        /// ready and before the event is published.
        /// </summary>
        private const int DelayForUIUpdate = 250;
        private ITimVeDataService _dataService;
        public TimVeService(IEventAggregator eventAggregator,
            ITimVeDataService dataService)
        {
            _eventAggregator = eventAggregator;
            _dataService = dataService;
            // The cache load is called in the constructor, before any request method can run on
            // this instance.
            _dataService.InitCacheData(false);
        }

        public Task GetDSTauAsync(TimKiemTauInput input)
        {
            // Runs on a pool thread, as in the other methods. An exception from the adapter or
            // from the loop faults the returned task, and no event is published for that call.
            return Task.Run(async () =>
            {
                var result = await DatabaseApiAdapter.GetDSTauAsync(input, "");
                // A zero StatusCode alone is not enough; without Data the search is reported as
                // "ERROR" with no text and no list.
                if (result.StatusCode == 0 && result.Data != null)
                {
                    var dsTau = new ObservableCollection<DMTau>();
                    foreach (var tau in result.Data.ListTau)
                    {
                        // Times are converted to local time in place on the response objects,
                        // before those objects are added to the published list.
                        tau.NgayXP = tau.NgayXP.ToLocalTime();
                        tau.NgayDi = tau.NgayDi.ToLocalTime();
                        tau.NgayDen = tau.NgayDen.ToLocalTime();
                        // A train is enabled when it has remaining seats, or when at least one
                        // coach has ToaXeStatus 1. For example, TongChoCon 0 with coaches of
                        // status 0 and 1 still enables it, while TongChoCon 0 with a null coach
                        // list disables it.
                        if (tau.TongChoCon > 0
                            || (tau.ToaXes != null && tau.ToaXes.Where(x => x.ToaXeStatus == 1).FirstOrDefault() != null))
                        {
                            tau.IsEnabled = true;
                        }
                        else
                        {
                            tau.IsEnabled = false;
                        }
                        dsTau.Add(tau);
                    }

                    await Task.Delay(DelayForUIUpdate);
                    // The booking code is stored before publishing, so a subscriber that reads
                    // Settings.BookingCode on the finish event sees the code from this search.
                    Settings.BookingCode = result.Data.BookingCode;
                    _eventAggregator.GetEvent<FinishTimKiemTauEvent>().Publish(new BackGrndMsg("Finish_TimKiemTau", " Tìm kiếm tàu thành công", dsTau));
                }
                else
                {
                    _eventAggregator.GetEvent<FinishTimKiemTauEvent>().Publish(new BackGrndMsg("ERROR", null, null));
                }
            });
        }

        public Task GetBangGiaVeByTauIdAsync(GetBangGiaVeByTauInput input)
        {
            return Task.Run(async () =>
            {
                var result = await DatabaseApiAdapter.GetBangGiaVeByTauIdAsync(input, "");
                if(result.StatusCode == 0 && result.Data !=null)
                {
                    // Only the BangGiaVes list is passed on, not the whole response Data.
                    _eventAggregator.GetEvent<FinishGetBangGiaVeByTauIdEvent>().Publish(new BackGrndMsg("FinishGetBangGiaVeByTauId", "Lấy giá theo tàu thành công", result.Data.BangGiaVes));
                }
                else
                {
                    _eventAggregator.GetEvent<FinishGetBangGiaVeByTauIdEvent>().Publish(new BackGrndMsg("ERROR", "Lấy giá vé theo tàu lỗi", null));
                }
            });
        }

        public Task TimKiemChoByToaXeAsync(TimKiemChoByToaXeInput input, DMToaXeVatLy toaxe)
        {
            return Task.Run(async () =>
            {
                var result = await DatabaseApiAdapter.TimKiemChoByToaXeAsync(input, "");
                if (result.StatusCode == 0 && result.Data != null)
                {
                    // A response without main seats is reported as a failure even when StatusCode
                    // is 0, and the coach is left unchanged.
                    if(result.Data.ChoChinhs != null)
                    {
                        // The main-seat list is replaced by a fresh copy, so seats from an earlier
                        // search of this coach do not remain.
                        toaxe.Chos = new List<DMLoaiChoVatLy>();
                        toaxe.Chos.AddRange(result.Data.ChoChinhs);

                        toaxe.ChoPhus = new List<DMLoaiChoVatLy>();
                        // The extra-seat list is only filled when the server returns at least one
                        // extra seat; otherwise, or when ChoPhus is null, the coach ends up with an
                        // empty extra-seat list.
                        if (result.Data.ChoPhus != null && result.Data.ChoPhus.Count > 0)
                        {
                            // Twenty placeholder extra seats numbered 1 to 20 are built first.
                            // Each has type "GP", price 0, TicketId 0 and Status 1, the same
                            // Status value that XinVeAsync assigns for server status 2.
                            toaxe.ChoPhus.Add(new DMLoaiChoVatLy() { Status = new ChoStatus() { Status = 1, TicketId = 0 }, ChoSo = 1, LoaiCho = "GP", GiaVe = 0, IsGhePhu = true });
                            toaxe.ChoPhus.Add(new DMLoaiChoVatLy() { Status = new ChoStatus() { Status = 1, TicketId = 0 }, ChoSo = 2, LoaiCho = "GP", GiaVe = 0, IsGhePhu = true });
                            toaxe.ChoPhus.Add(new DMLoaiChoVatLy() { Status = new ChoStatus() { Status = 1, TicketId = 0 }, ChoSo = 3, LoaiCho = "GP", GiaVe = 0, IsGhePhu = true });
                            toaxe.ChoPhus.Add(new DMLoaiChoVatLy() { Status = new ChoStatus() { Status = 1, TicketId = 0 }, ChoSo = 4, LoaiCho = "GP", GiaVe = 0, IsGhePhu = true });
                            toaxe.ChoPhus.Add(new DMLoaiChoVatLy() { Status = new ChoStatus() { Status = 1, TicketId = 0 }, ChoSo = 5, LoaiCho = "GP", GiaVe = 0, IsGhePhu = true });
                            toaxe.ChoPhus.Add(new DMLoaiChoVatLy() { Status = new ChoStatus() { Status = 1, TicketId = 0 }, ChoSo = 6, LoaiCho = "GP", GiaVe = 0, IsGhePhu = true });
                            toaxe.ChoPhus.Add(new DMLoaiChoVatLy() { Status = new ChoStatus() { Status = 1, TicketId = 0 }, ChoSo = 7, LoaiCho = "GP", GiaVe = 0, IsGhePhu = true });
                            toaxe.ChoPhus.Add(new DMLoaiChoVatLy() { Status = new ChoStatus() { Status = 1, TicketId = 0 }, ChoSo = 8, LoaiCho = "GP", GiaVe = 0, IsGhePhu = true });
                            toaxe.ChoPhus.Add(new DMLoaiChoVatLy() { Status = new ChoStatus() { Status = 1, TicketId = 0 }, ChoSo = 9, LoaiCho = "GP", GiaVe = 0, IsGhePhu = true });
                            toaxe.ChoPhus.Add(new DMLoaiChoVatLy() { Status = new ChoStatus() { Status = 1, TicketId = 0 }, ChoSo = 10, LoaiCho = "GP", GiaVe = 0, IsGhePhu = true });
                            toaxe.ChoPhus.Add(new DMLoaiChoVatLy() { Status = new ChoStatus() { Status = 1, TicketId = 0 }, ChoSo = 11, LoaiCho = "GP", GiaVe = 0, IsGhePhu = true });
                            toaxe.ChoPhus.Add(new DMLoaiChoVatLy() { Status = new ChoStatus() { Status = 1, TicketId = 0 }, ChoSo = 12, LoaiCho = "GP", GiaVe = 0, IsGhePhu = true });
                            toaxe.ChoPhus.Add(new DMLoaiChoVatLy() { Status = new ChoStatus() { Status = 1, TicketId = 0 }, ChoSo = 13, LoaiCho = "GP", GiaVe = 0, IsGhePhu = true });
                            toaxe.ChoPhus.Add(new DMLoaiChoVatLy() { Status = new ChoStatus() { Status = 1, TicketId = 0 }, ChoSo = 14, LoaiCho = "GP", GiaVe = 0, IsGhePhu = true });
                            toaxe.ChoPhus.Add(new DMLoaiChoVatLy() { Status = new ChoStatus() { Status = 1, TicketId = 0 }, ChoSo = 15, LoaiCho = "GP", GiaVe = 0, IsGhePhu = true });
                            toaxe.ChoPhus.Add(new DMLoaiChoVatLy() { Status = new ChoStatus() { Status = 1, TicketId = 0 }, ChoSo = 16, LoaiCho = "GP", GiaVe = 0, IsGhePhu = true });
                            toaxe.ChoPhus.Add(new DMLoaiChoVatLy() { Status = new ChoStatus() { Status = 1, TicketId = 0 }, ChoSo = 17, LoaiCho = "GP", GiaVe = 0, IsGhePhu = true });
                            toaxe.ChoPhus.Add(new DMLoaiChoVatLy() { Status = new ChoStatus() { Status = 1, TicketId = 0 }, ChoSo = 18, LoaiCho = "GP", GiaVe = 0, IsGhePhu = true });
                            toaxe.ChoPhus.Add(new DMLoaiChoVatLy() { Status = new ChoStatus() { Status = 1, TicketId = 0 }, ChoSo = 19, LoaiCho = "GP", GiaVe = 0, IsGhePhu = true });
                            toaxe.ChoPhus.Add(new DMLoaiChoVatLy() { Status = new ChoStatus() { Status = 1, TicketId = 0 }, ChoSo = 20, LoaiCho = "GP", GiaVe = 0, IsGhePhu = true });
                            // Each server extra seat replaces the placeholder with the same ChoSo,
                            // at that placeholder's index, so the list stays ordered 1 to 20. A
                            // server seat numbered outside 1 to 20 finds no match and is dropped.
                            // For example, seats 3 and 7 land at indexes 2 and 6 while the other
                            // 18 stay placeholders; a repeated ChoSo makes the later seat replace
                            // the earlier one.
                            foreach (var gp in result.Data.ChoPhus)
                            {
                                // The flag is also set on the server objects, so placeholder and
                                // real extra seats are marked alike.
                                gp.IsGhePhu = true;
                                var find = toaxe.ChoPhus.Where(x => x.ChoSo == gp.ChoSo).FirstOrDefault();
                                if (find != null)
                                {
                                    var index = toaxe.ChoPhus.IndexOf(find);
                                    toaxe.ChoPhus.Remove(find);
                                    toaxe.ChoPhus.Insert(index, gp);
                                }
                            }                            
                        }

                        // The coach status is taken from the main-seat status of this response.
                        toaxe.ToaXeStatus = (int)result.Data.ChoChinhStatus;

                        // Notification is raised after both lists and the status are set, and
                        // before the finish event passes the same coach object on.
                        toaxe.RaiseObjChange();
                        _eventAggregator.GetEvent<FinishTimKiemChoByToaXeEvent>().Publish(new BackGrndMsg("Finish_TimKiemChoByToaXe", " Tìm kiếm chỗ thành công", toaxe));
                    }
                    else
                    {
                        _eventAggregator.GetEvent<FinishTimKiemChoByToaXeEvent>().Publish(new BackGrndMsg("ERROR", "Tìm kiếm chỗ không thành công.", null));
                    }
                }
                else
                {
                    _eventAggregator.GetEvent<FinishTimKiemChoByToaXeEvent>().Publish(new BackGrndMsg("ERROR", "Tìm kiếm chỗ không thành công.", null));
                }
            });
        }

        public Task NhaVeAsync(NhaVeInput input, DMLoaiChoVatLy cho)
        {
            return Task.Run(async () =>
            {
                var result = await DatabaseApiAdapter.NhaVeAsync(input, "");
                if(result.StatusCode == 0 && result.Data != null)
                {
                    // The request can succeed while Data.Status is not 1; that case is reported as
                    // "ERROR" too.
                    if(result.Data.Status == 1)
                    {
                        // The seat is passed back in all three outcomes, so a subscriber can tell
                        // which seat the message refers to.
                        _eventAggregator.GetEvent<FinishNhaVeEvent>().Publish(new BackGrndMsg("Finish_NhaVe", "Nhả vé thành công", cho));
                    }
                    else
                    {
                        _eventAggregator.GetEvent<FinishNhaVeEvent>().Publish(new BackGrndMsg("ERROR", "Nhả vé không thành công", cho));

                    }
                }
                else
                {
                    _eventAggregator.GetEvent<FinishNhaVeEvent>().Publish(new BackGrndMsg("ERROR", "Nhả vé không thành công", cho));
                }
            });
        }

        public Task XinVeAsync(XinVeInput input, DMLoaiChoVatLy cho)
        {
            return Task.Run(async () =>
            {
                var result = await DatabaseApiAdapter.XinVeAsync(input, "");
                if(result.StatusCode == 0 && result.Data != null)
                {
                    BackGrndMsg mes = null;
                    // The hold deadline is reset to now for every status, so only status 1 leaves
                    // a deadline in the future.
                    cho.ThoiHanGiuVe = DateTime.Now;
                    switch (result.Data.Status)
                    {
                        // Status 1 grants the hold. The seat status becomes 0 and the deadline is
                        // Duration seconds ahead; for example, Duration 600 gives a deadline ten
                        // minutes from now.
                        case 1:
                            cho.Status.Status = 0;
                            cho.Status.Duration = result.Data.Duration;
                            cho.ThoiHanGiuVe = DateTime.Now.AddSeconds(result.Data.Duration);
                            mes = new BackGrndMsg("Finish_XinVe", null, cho);
                            break;
                        // Server statuses 2 and 3 map to seat statuses 1 and 2, each with a
                        // translated message for the subscriber.
                        case 2:
                            cho.Status.Status = 1;
                            mes = new BackGrndMsg("Finish_XinVe", TranslateExtension.GetStringTransplated("Tickets_have_been_sold"), cho);
                            break;
                        case 3:
                            cho.Status.Status = 2;
                            mes = new BackGrndMsg("Finish_XinVe", TranslateExtension.GetStringTransplated("Ticket_are_transacting"), cho);
                            break;
                        // Statuses 8 and 9 leave the seat status as it was and only report a
                        // translated message.
                        case 8:
                            mes = new BackGrndMsg("Finish_XinVe", TranslateExtension.GetStringTransplated("The_ticket_was_blocked_because_it_was_almost_time_for_the_train_ride"), cho);
                            break;
                        case 9:
                            mes = new BackGrndMsg("Finish_XinVe", TranslateExtension.GetStringTransplated("Ticket_unopened"), cho);
                            break;
                        default:
                            // For an unknown status an "ERROR" event is published here, and mes
                            // stays null, so nothing more is published below.
                            _eventAggregator.GetEvent<FinishXinVeEvent>().Publish(new BackGrndMsg("ERROR", null, cho));
                            break;
                    }
                    // Notification is raised in every branch, including an unknown status, because
                    // the deadline was changed above.
                    cho.RaiseObjChange();
                    await Task.Delay(DelayForUIUpdate);
                    // An unknown status has already been reported as "ERROR" above.
                    if (mes != null)
                    {
                        _eventAggregator.GetEvent<FinishXinVeEvent>().Publish(mes);
                    }
                }
                else
                {
                    // A failed request leaves the seat's status and deadline untouched but still
                    // passes the seat back.
                    _eventAggregator.GetEvent<FinishXinVeEvent>().Publish(new BackGrndMsg("ERROR", "Xin vé không thành công", cho));
                }
            });
        }

        public Task NhaVeListAsync(NhaVeListInput input)
        {
            return Task.Run(async () =>
            {
                var result = await DatabaseApiAdapter.NhaVeListAsync(input, "");
                if(result.StatusCode == 0 && result.Data != null)
                {
                    // The whole response Data is published, unlike the price-table method, which
                    // passes on only its list.
                    _eventAggregator.GetEvent<FinishNhaVeListEvent>().Publish(new BackGrndMsg("Finish_NhaVeList", "Kết quả nhả danh sách vé", result.Data));
                }
                else
                {
                    // The page waits for this event to leave, so a failure is reported too.
                    _eventAggregator.GetEvent<FinishNhaVeListEvent>().Publish(new BackGrndMsg("ERROR", "Nhả danh sách vé không thành công", null));
                }
            });
        }

        public Task CalcKhoangGiaByNhomChoAsync(List<DMLoaiCho> bangGiaVe, List<DMToaXeVatLy> listToaXe, NhomCho nhomCho)
        {
            // The work is synchronous inside Task.Run; the task only moves it off the caller's
            // thread.
            return Task.Run(() =>
            {
                try
                {
                    var listPrice = new List<DMLoaiCho>();
                    // Coaches match a group by a case-insensitive substring test, so group code
                    // "ab" matches a coach whose NhomChoWeb is "XAB,CD".
                    var listTXVL = listToaXe.Where(x => x.NhomChoWeb.ToLower().Contains(nhomCho.Code.ToLower())).ToList();
                    if (listTXVL != null)
                    {
                        for (int i = 0; i < bangGiaVe.Count; i++)
                        {
                            // Prices of zero or less are skipped, so a group whose matching seat
                            // types are all free shows an empty range.
                            if (bangGiaVe[i].GiaVe > 0)
                            {
                                for (int j = 0; j < listTXVL.Count; j++)
                                {
                                    // A price entry is added once for every matching coach that
                                    // lists its seat type, so the same entry can appear several
                                    // times.
                                    if (listTXVL[j].ListLoaiCho.Contains(bangGiaVe[i].LoaiCho))
                                    {
                                        listPrice.Add(bangGiaVe[i]);
                                    }
                                }
                            }
                        }
                        if (listPrice.Count() > 0)
                        {
                            // One entry, or several with equal prices, gives a single value. A
                            // price is shown as GiaVe plus one followed by "k", so a single price
                            // of 99 gives "100k".
                            if (listPrice.Count() == 1)
                            {
                                nhomCho.KhoangGiaText = (listPrice[0].GiaVe + 1) + "k";
                            }
                            else
                            {
                                // Entries priced 149, 199 and 299 give ends of 150 and 300 and the
                                // text "150k - 300k". Two copies of one 99 entry from two coaches
                                // give a min and max of 100 and the single text "100k".
                                var min = listPrice.OrderBy(x => x.GiaVe).ToList()[0].GiaVe + 1;
                                var max = listPrice.OrderBy(x => x.GiaVe).ToList()[listPrice.Count - 1].GiaVe + 1;
                                if(min == max)
                                {
                                    nhomCho.KhoangGiaText = (listPrice[0].GiaVe + 1) + "k";
                                }
                                else
                                {
                                    nhomCho.KhoangGiaText = min + "k - " + max + "k";
                                }
                            }
                            // No event is published for the range, so this property notification
                            // is the only signal that KhoangGiaText changed.
                            nhomCho.RaisePropertyChange("KhoangGiaText");
                        }
                        else
                        {
                            // When there is no matching positive price the text is cleared instead
                            // of keeping its previous value.
                            nhomCho.KhoangGiaText = "";
                            nhomCho.RaisePropertyChange("KhoangGiaText");
                        }
                    }
                }
                catch(Exception)
                {
                    // A coach without group text or seat types gives no range, rather than the
                    // range of an earlier train.
                    nhomCho.KhoangGiaText = "";
                    nhomCho.RaisePropertyChange("KhoangGiaText");
                }
            });
        }
    }
}
