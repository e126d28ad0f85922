using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace GarsaTec.CheckOut.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhuongThucThanhToan : ContentPage
    {
        /// <summary>
        /// Code-behind for the payment-method page; the partial class joins the XAML via x:Class.
        /// </summary>
        public PhuongThucThanhToan()
        {
            // Must run first: it builds the XAML-declared content before anything touches it.
            InitializeComponent();
        }
    }
}
