using Infra.Common.Views;
using Xamarin.Forms.Xaml;

namespace GarsaTec.MyTicket.Views
{
    /// <summary>
    /// Compiles the XAML layout at build time, so markup errors fail the build.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class MyTicketPage : ChildContentPage
    {
    }
}
