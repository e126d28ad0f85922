/*
 * A data holder for one leg, with its dates, time strings, station names and ticket list. The only
 * logic is in two read-only labels, which are looked up through the translator.
 */
using Infra.Common.Form.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;

namespace GarsaTec.Common.Models
{
    public class BookingInfoDetailTraVe
    {
        public string MacTau { get; set; }
        public DateTime NgayDi { get; set; }
        public DateTime NgayDen { get; set; }
        public string GioDi { get; set; }
        public string GioDen { get; set; }
        public DateTime NgayXP { get; set; }
        public string TenGaDi { get; set; }
        public string TenGaDen { get; set; }
        public ObservableCollection<VeBan> DanhSachVe { get; set; }
        public bool IsChieuDi { get; set; }
        public string ThoiGianDiTau { get; set; }

        /// <summary>
        /// Both labels are translated on every read, so a fresh read follows the current language,
        /// but this plain class raises no change notice when they change.
        /// </summary>
        public string ChieuDiText => IsChieuDi ? TranslateExtension.GetStringTransplated("Departing_direction") : TranslateExtension.GetStringTransplated("Return_direction");
        /// <summary>
        /// The lookup key is the English weekday name, so a Monday NgayDi looks up "Monday".
        /// </summary>
        public string DayofWeekText => TranslateExtension.GetStringTransplated(NgayDi.DayOfWeek.ToString());
    }
}
