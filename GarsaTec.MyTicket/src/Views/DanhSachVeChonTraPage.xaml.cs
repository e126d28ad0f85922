/*
 * Builds one flat list of tickets from the booking being returned. Setting BookingTraVe raises a
 * change for ItemsSource, so bindings read the getter again and get a fresh list.
 */
using System.Collections.Generic;
using System.Linq;
using GarsaTec.Common.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.MyTicket.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DanhSachVeChonTraPage : Infra.Common.Views.ChildContentPage
    {
        /// <summary>
        /// The booking being returned, bound to the view model's BookingTraVe.
        /// </summary>
        public static readonly BindableProperty BookingTraVeProperty = BindableProperty.Create(
            nameof(BookingTraVe), typeof(BookingInfoTraVe), typeof(DanhSachVeChonTraPage),
            propertyChanged: (bindable, oldValue, newValue) => ((DanhSachVeChonTraPage)bindable).OnPropertyChanged(nameof(ItemsSource)));

        public DanhSachVeChonTraPage()
        {
            InitializeComponent();
        }

        public BookingInfoTraVe BookingTraVe
        {
            get => (BookingInfoTraVe)GetValue(BookingTraVeProperty);
            set => SetValue(BookingTraVeProperty, value);
        }

        /// <summary>
        /// The tickets of both legs, outbound first; the list shows the ticked ones.
        /// </summary>
        public IEnumerable<VeBan> ItemsSource
        {
            get
            {
                // Read the bindable property once, so both checks below see the same booking.
                var booking = BookingTraVe;
                // Starting from an empty sequence means a null booking or a missing leg gives an
                // empty list, never null.
                var tickets = Enumerable.Empty<VeBan>();
                if (booking?.VeChieuDi?.DanhSachVe != null)
                    tickets = tickets.Concat(booking.VeChieuDi.DanhSachVe);
                if (booking?.VeChieuVe?.DanhSachVe != null)
                    tickets = tickets.Concat(booking.VeChieuVe.DanhSachVe);
                // ToList builds a new list on each read. For example, 2 outbound and 1 return
                // ticket give 3 items, outbound first.
                return tickets.ToList();
            }
        }
    }
}
