using FFImageLoading.Forms;
using Infra.Common.Views;
using GarsaTec.Common.DynamicTheme;
using GarsaTec.CheckOut.Views;
using GarsaTec.MyTicket.DataManager;
using GarsaTec.MyTicket.LocalDataBiz;
using GarsaTec.MyTicket.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using Prism.Navigation;
using GarsaTec.MyTicket.Models.Dto;
using static GarsaTec.MyTicket.Views.DateTimePickerPage;

namespace GarsaTec.MyTicket.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyTicketPage : ChildContentPage
    {
        /// <summary>
        /// Hands the Prism navigation service to the ChildContentPage base. The constructor adds no
        /// setup of its own, so all page behavior comes from the base class.
        /// </summary>
        public MyTicketPage(INavigationService navigationService) : base(navigationService)
        {


        }
    }
}
