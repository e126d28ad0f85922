using GarsaTec.CheckOut.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.CheckOut.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThongTinHanhKhach : ContentPage
    {
        public ThongTinHanhKhach()
        {
            // Builds the XAML, including the "cov" name that item-template commands reference.
            InitializeComponent();
        }

        /// <summary>
        /// The view model opens the invoice page each time IsCheckedHoaDon is set to true, so only
        /// a change made on the switch itself is handed on; a change that came from the view model
        /// is not written back.
        /// </summary>
        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            if (BindingContext is ThongTinHanhKhachViewModel vm && vm.IsCheckedHoaDon != e.Value)
            {
                vm.IsCheckedHoaDon = e.Value;
            }
        }
    }
}
