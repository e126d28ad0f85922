using Infra.Common.Helpers;
using Infra.Common.Views;
using GarsaTec.Common.Helpers;
using GarsaTec.Common.Models;
using GarsaTec.MyTicket.ViewModels;
using Plugin.Toast;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.MyTicket.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyTicketPage : ChildContentPage
    {
        private const int _delayTime = 50;

        public MyTicketPage()
        {
            InitializeComponent();

            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                // A 50 ms wait lets construction finish before the binding context is read.
                await System.Threading.Tasks.Task.Delay(_delayTime);
                // Only a binding context that implements IReloadSource is reloaded; any other or
                // null context is skipped silently. The check runs after the delay, so a context
                // assigned during it is seen.
                if (this.BindingContext is IReloadSource content)
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                    {
                        await content.ReloadData();
                    });
                }
            });

        }
    }
}
