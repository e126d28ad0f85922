using Infra.Common.Form;
using GarsaTec.CheckOut.ViewModels;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using Xamarin.Forms.Xaml;

namespace GarsaTec.CheckOut.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhuongThucThanhToan : ContentPage
    {
        /// <summary>
        /// The page itself, registered in its name scope under "cov", so the row template's
        /// bindings reach the page view model.
        /// </summary>
        private ContentPage cov;

        /// <summary>
        /// Builds the checkout payment-method page entirely in code; the view model is expected to
        /// come from BindingContext, since every binding here is a path name.
        /// </summary>
        public PhuongThucThanhToan()
        {
            // Must run first: it builds the content before anything touches it.
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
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
