using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.CheckOut.Views
{
    public partial class ThongTinHoaDonChiTiet : ContentPage
    {
        
        /// <summary>
        /// Builds the page from its markup at runtime, then binds named elements.
        /// </summary>
        void __InitComponentRuntime ()
        {
            this.LoadFromXaml (typeof (ThongTinHoaDonChiTiet));
            // Must follow LoadFromXaml; before it, the lookup finds nothing.
            cov = this.FindByName<ContentPage> ("cov");
        }
    }
}
