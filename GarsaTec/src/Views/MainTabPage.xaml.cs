using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.Views
{
    /// <summary>
    /// The main tabs: buying tickets, my tickets (index 1) and the personal menu.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainTabPage : TabbedPage
    {
        public MainTabPage()
        {
            InitializeComponent();
        }
    }
}
