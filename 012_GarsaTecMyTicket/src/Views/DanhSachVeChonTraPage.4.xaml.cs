namespace GarsaTec.MyTicket.Views {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    [XamlFilePath("Views/DanhSachVeChonTraPage.xaml")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DanhSachVeChonTraPage : Infra.Common.Views.ChildContentPage {
    }
}
