using System;

namespace GarsaTec.Common.Models
{
    /// <summary>
    /// A day of the train list's date bar. DayofWeekText is the translated weekday that the code
    /// sets with Date; it does not follow a later change of Date.
    /// </summary>
    public class DateSelected : BaseModel
    {
        public DateTime Date { get; set; }
        public string DayofWeekText { get; set; }
    }
}
