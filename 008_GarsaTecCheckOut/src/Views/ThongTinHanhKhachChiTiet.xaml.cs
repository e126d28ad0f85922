using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.CheckOut.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThongTinHanhKhachChiTiet : ContentPage
    {
        public ThongTinHanhKhachChiTiet()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Selection is switched off on the first tap and never switched back on, so later taps
        /// select nothing.
        /// </summary>
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }

        /// <summary>
        /// Clearing SelectedItem raises this event again, with a null item.
        /// </summary>
        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }
    }
}
