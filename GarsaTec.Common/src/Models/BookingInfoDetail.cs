/*
 * Holds one leg of a booking for display: its train, dates, times, stations and tickets, plus
 * translated labels for the leg's direction and the weekday it departs.
 */
using Infra.Common.Form.Helpers;
using System;
using System.Collections.ObjectModel;

namespace GarsaTec.Common.Models
{
    /// <summary>
    /// One leg of a booking: the tickets of one train on one day.
    /// </summary>
    public class BookingInfoDetail : BaseModel
    {
        public string MacTau { get; set; }
        public DateTime NgayDi { get; set; }
        public DateTime NgayDen { get; set; }
        public string GioDi { get; set; }
        public string GioDen { get; set; }
        public string TenGaDi { get; set; }
        public string TenGaDen { get; set; }
        public string ThoiGianDiTau { get; set; }
        public bool IsChieuDi { get; set; }
        public ObservableCollection<BookingInfoItem> DanhSachVe { get; set; }

        /// <summary>
        /// Recomputed on each read, so a change of IsChieuDi reaches bindings only after
        /// RaisePropertyChange or RaiseObjChange is called.
        /// </summary>
        public string ChieuDiText => IsChieuDi ? TranslateExtension.GetStringTransplated("Departing_direction") : TranslateExtension.GetStringTransplated("Return_direction");
        /// <summary>
        /// The English weekday name is the translation key: an NgayDi that falls on a Sunday looks
        /// up "Sunday".
        /// </summary>
        public string DayofWeekText => TranslateExtension.GetStringTransplated(NgayDi.DayOfWeek.ToString());
    }
}
