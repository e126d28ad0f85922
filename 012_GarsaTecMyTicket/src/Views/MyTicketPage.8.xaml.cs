using System.Runtime.CompilerServices;
using Infra.Common.Parameters;
using Infra.Common.Views;
using GarsaTec.Common.Controls;
using GarsaTec.Common.Resources;
using GarsaTec.Common.Services;
using GarsaTec.CheckOut.Events;
using GarsaTec.MyTicket.Models;
using GarsaTec.Common.Cells;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace GarsaTec.MyTicket.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Views/MyTicketPage.xaml")]
    public partial class MyTicketPage : ChildContentPage
    {
    }
}
