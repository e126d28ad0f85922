/*
 * Code-behind for a build-time compiled XAML page derived from ChildContentPage.
 */
using Infra.Common.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ChildContentPage{
		public MenuPage()
		{
			// Builds the XAML-declared controls, which are unset before this call.
			InitializeComponent();
		}
	}
}
