/*
 * Checks the state the app starts in: the main tab page with its three pages in order, translated
 * tab titles once start-up finishes, and a station list filled from the server's catalog. The test
 * uses the shared "app" collection fixture, so it sees the app as other tests in that collection
 * leave it.
 */
using System.Linq;
using System.Threading.Tasks;
using GarsaTec.Common.Helpers;
using GarsaTec.MyTicket.Views;
using GarsaTec.TimVe.ViewModels;
using GarsaTec.TimVe.Views;
using GarsaTec.Views;
using Infra.Common.Form.Helpers;
using Xamarin.Forms;
using Xunit;

namespace GarsaTec.Tests
{
    [Collection("app")]
    public class StartTests
    {
        private readonly AppFixture app;

        public StartTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public async Task OpensOnTheMainTabsWithTheStationsFromTheServer()
        {
            var tabs = await app.Host.InvokeAsync(() => Application.Current.MainPage as MainTabPage);
            Assert.NotNull(tabs);
            Assert.IsType<HomePage>(tabs.Children[0]);
            Assert.IsType<MyTicketPage>(tabs.Children[1]);
            Assert.IsType<MenuPage>(tabs.Children[2]);
            Assert.IsType<HomePageViewModel>(tabs.Children[0].BindingContext);
            // Waiting for the translated title, then checking it is not the raw key, shows that
            // the translations loaded.
            await app.WaitUntil(() => tabs.Children[1].Title == TranslateExtension.GetStringTransplated("My_ticket"));
            Assert.NotEqual("My_ticket", tabs.Children[1].Title);
            Assert.True(await Settings.FinishInitAppTask.Task);

            // The station picker lists the catalog that start-up loaded from the server.
            var home = (HomePageViewModel)tabs.Children[0].BindingContext;
            await app.Host.InvokeAsync(() => home.ChonGaCommand.Execute(true));
            var stations = await app.Host.WaitForPageAsync<DanhSachGa>();
            var names = await app.Host.InvokeAsync(() => ((DanhSachGaPageViewModel)stations.BindingContext).DanhSachGa.Select(x => x.TenGa).ToList());
            Assert.Contains("Hà Nội", names);
            Assert.Contains("Sài Gòn", names);
            await app.Host.PressBackAsync();
            // Back must close the modal station list and leave the tabs with an empty modal stack.
            await app.WaitUntil(() => tabs.Navigation.ModalStack.Count == 0);
        }
    }
}
