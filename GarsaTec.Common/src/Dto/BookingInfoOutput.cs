/*
 * Answer to a booking lookup: the buyer and the booking's items as a list.
 */
using GarsaTec.Common.Models;
using System.Collections.Generic;

namespace GarsaTec.Common.Dto
{
    public class BookingInfoOutput
    {
        public BookingPerson BookingPerson { get; set; }
        public List<BookingInfoItem> BookingInfos { get; set; }
    }
}
