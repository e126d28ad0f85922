using Infra.Common.Form;
using GarsaTec.CheckOut.ViewModels;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.CheckOut.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhuongThucThanhToan : ContentPage
    {
        public PhuongThucThanhToan()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Selection stays off afterward, so later taps still arrive here without highlighting.
        /// </summary>
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }

        /// <summary>
        /// Clearing SelectedItem raises this event again with null; the second clear changes
        /// nothing, so it stops.
        /// </summary>
        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }
    }

}
