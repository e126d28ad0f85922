using Infra.Common.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GarsaTec.MyTicket.ViewModels;

namespace GarsaTec.MyTicket.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyTicketPage : ChildContentPage
    {
        public MyTicketPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets SelectionMode to None after the first tap, so no entry can be selected again until
        /// something resets the mode; clearing SelectedItem drops the highlight.
        /// </summary>
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }

        /// <summary>
        /// Does the same work as the tap handler, so selecting an item also clears the highlight
        /// and stops further selection.
        /// </summary>
        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }
    }
}
