using Infra.Common.Constants;
using Infra.Common.Helper;
using Infra.Common.Logger;
using MonkeyCache.FileStore;
using GarsaTec.Common.Constants;
using GarsaTec.Common.DataModels;
using GarsaTec.Common.Helper;
using Newtonsoft.Json;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.MyTicket.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThongTinTraVePage : Infra.Common.Views.ChildContentPage
    {
    }
}
