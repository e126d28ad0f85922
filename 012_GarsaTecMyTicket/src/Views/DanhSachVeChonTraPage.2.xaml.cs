using FFImageLoading.Forms;

using Infra.Common.Helpers;
using Infra.Common.Views;

using GarsaTec.CheckOut.XuatVe.Views;
using GarsaTec.CheckOut.Helpers;
using GarsaTec.CheckOut.Actors.DtoModels;
using GarsaTec.CheckOut.Models;
using GarsaTec.Common.Helpers;
using GarsaTec.Common.Models;
using GarsaTec.Common.Views;
using GarsaTec.MyTicket.Views;

using Plugin.Toast;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.MyTicket.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DanhSachVeChonTraPage : ChildContentPage
    {
    }
}
