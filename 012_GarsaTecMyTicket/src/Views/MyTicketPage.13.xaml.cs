namespace GarsaTec.MyTicket.Views {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [XamlFilePathAttribute("Views/MyTicketPage.xaml")]
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class MyTicketPage : global::Infra.Common.Views.ChildContentPage {
    }
}
