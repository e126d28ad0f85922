using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GarsaTec.CheckOut.Models;


namespace GarsaTec.CheckOut.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThongTinHoaDonChiTiet : ContentPage
    {
        /// <summary>
        /// The page itself, found under the name "cov"; the row template binds through it to
        /// reach the page view model.
        /// </summary>
        private ContentPage cov;

        public ThongTinHoaDonChiTiet()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clears the tap highlight, then turns selection off so the invoice rows stay read-only;
        /// the tap itself reaches ItemSelectedCommand through the EventToCommandBehavior.
        /// </summary>
        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }

        /// <summary>
        /// Clearing SelectedItem raises this event again, and repeating the same assignments then
        /// does nothing more.
        /// </summary>
        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }
    }
}
