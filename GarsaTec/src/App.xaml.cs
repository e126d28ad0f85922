/*
 * Starts the Prism application and pauses and resumes its shared timers. OnInitialized shares one
 * event aggregator, sets the UI culture from a stored key or the platform's preferred language,
 * runs a background version check in production, logs in, opens MainTabPage and calls ReInitApp.
 * RegisterTypes and ConfigureModuleCatalog supply the page names and the eight feature modules the
 * container loads. OnSleep stops the three static timers in GarsaTec.Common.Helpers.Settings, and
 * OnResume restarts them, first recomputing Duration from the held seat lists.
 */
using Flurl.Http;
using Infra.Common.Adapter;
using Infra.Common.Form;
using Infra.Common.Form.Services;
using GarsaTec.Authentication;
using GarsaTec.CheckOut;
using GarsaTec.Common;
using GarsaTec.Common.AddDataToLocalType;
using GarsaTec.Common.Helpers;
using GarsaTec.Common.IDataServices;
using GarsaTec.Common.Models;
using GarsaTec.Common.Services;
using GarsaTec.Initialization;
using GarsaTec.MyTicket;
using GarsaTec.Notification;
using GarsaTec.TimVe;
using GarsaTec.ViewModels;
using GarsaTec.Views;
using Prism;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Services;
using Prism.Unity;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Xamarin.Forms;

namespace GarsaTec
{
    public partial class App : PrismApplication
    {
        Timer _timer { get; set; }
        IPageDialogService _pageDialogService { get; set; }
        public App() : this(null)
        {
        }
        public App(IPlatformInitializer initializer) : base(initializer)
        {
        }
        /// <summary>
        /// Hides Application.Current with a typed version; the `as` cast gives null when the
        /// running application is not this class.
        /// </summary>
        public static new App Current => Application.Current as App;
        public static int ScreenHeight { get; set; }
        public static int ScreenWidth { get; set; }
        protected override void OnInitialized()
        {
            // The aggregator is put in the application resources under "eventAggregator" and on
            // the static DBApiAdapterBase field, so code that does not use the container still
            // gets this same instance.
            var eventAggregator = Container.Resolve<IEventAggregator>();
            Resources.Add("eventAggregator", eventAggregator);
            DBApiAdapterBase.eventAggregator = eventAggregator;
            InitializeComponent();
            var commonDataService = Container.Resolve<ICommonDataService>();
            // A stored language key wins; for example a stored "en" becomes the specific culture
            // "en-US". With no service or no key, the culture comes from the platform
            // ILocalization service.
            if (commonDataService != null && commonDataService.GetKeyLanguage() != null)
            {
                Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo = CultureInfo.CreateSpecificCulture(commonDataService.GetKeyLanguage());
            }
            else
            {
                Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo = DependencyService.Get<ILocalization>().GetPreferredLanguage();
            }

            if (Infra.Common.Config.Configuration.product_env)
            {
                // The version check runs on a worker thread so startup does not wait for it. The
                // result is published only when UpdateVersionURL is set, and subscribers receive
                // it on that worker thread.
                Task.Run(() =>
                {
                    var isLatestVersion = DependencyService.Get<Infra.Common.Services.IAssemblyInfoService>().IsLatestVersion();
                    if (Infra.Common.Helpers.Settings.UpdateVersionURL != null)
                    {
                        eventAggregator.GetEvent<Common.Events.UpdateAppVersion>().Publish(isLatestVersion);
                    }
                });
            }


            var authenticationService = Container.Resolve<GarsaTec.Authentication.Services.IAuthenticationService>();
            // NavigateAsync is not awaited, so ReInitApp below runs while navigation to
            // MainTabPage may still be in progress.
            authenticationService.doLogin();
            NavigationService.NavigateAsync("MainTabPage");

            Container.Resolve<GarsaTec.Initialization.Services.IInitAppService>().ReInitApp();
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // These names are the keys used by NavigateAsync, so "MainTabPage" here must match the
            // string used in OnInitialized.
            containerRegistry.RegisterForNavigation<NavigationPage>("Navigation");
            containerRegistry.RegisterForNavigation<MainTabPage, MainTabPageViewModel>("MainTabPage");
            containerRegistry.RegisterForNavigation<MenuPage, MenuPageViewModel>("Menu");
        }
        protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
            // The base catalog is configured first, then each module is added.
            base.ConfigureModuleCatalog(moduleCatalog);
            moduleCatalog.AddModule<Infra.Common.Form.CommonModule>();
            moduleCatalog.AddModule<InitAppModule>();
            moduleCatalog.AddModule<TimVeModule>();
            moduleCatalog.AddModule<NotificationModule>();
            moduleCatalog.AddModule<AuthenticationModule>();
            moduleCatalog.AddModule<GarsaTec.Common.CommonModule>();
            moduleCatalog.AddModule<MyTicketModule>();
            moduleCatalog.AddModule<CheckOutModule>();
        }

        protected override void OnSleep()
        {
            base.OnSleep();
            // Each timer is stopped only if it exists and is currently running. A null timer,
            // meaning that feature never created one, is skipped.
            if (GarsaTec.Common.Helpers.Settings.TimerDuration != null && GarsaTec.Common.Helpers.Settings.TimerDuration.Enabled)
            {
                GarsaTec.Common.Helpers.Settings.TimerDuration.Enabled = false;
                GarsaTec.Common.Helpers.Settings.TimerDuration.Stop();
            }
            if (GarsaTec.Common.Helpers.Settings.TimerUpdateGUIBooking != null && GarsaTec.Common.Helpers.Settings.TimerUpdateGUIBooking.Enabled)
            {
                GarsaTec.Common.Helpers.Settings.TimerUpdateGUIBooking.Enabled = false;
                GarsaTec.Common.Helpers.Settings.TimerUpdateGUIBooking.Stop();
            }
            if (GarsaTec.Common.Helpers.Settings.TimerFogotPassword != null && GarsaTec.Common.Helpers.Settings.TimerFogotPassword.Enabled)
            {
                GarsaTec.Common.Helpers.Settings.TimerFogotPassword.Enabled = false;
                GarsaTec.Common.Helpers.Settings.TimerFogotPassword.Stop();
            }
        }
        /// <summary>
        /// Every non-null timer is restarted, whether or not it was running before the app went to
        /// sleep. Any exception in the block is caught and discarded, so resume still completes.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            try
            {
                if (GarsaTec.Common.Helpers.Settings.TimerDuration != null)
                {
                    // Both lists are set to empty collections when null, so the Concat below
                    // cannot throw and simply finds no seat.
                    if (GarsaTec.Common.Helpers.Settings.DanhSachVeXinChieuDi == null)
                    {
                        GarsaTec.Common.Helpers.Settings.DanhSachVeXinChieuDi = new System.Collections.ObjectModel.ObservableCollection<Common.Models.DMLoaiChoVatLy>();
                    }
                    if (GarsaTec.Common.Helpers.Settings.DanhSachVeXinChieuVe == null)
                    {
                        GarsaTec.Common.Helpers.Settings.DanhSachVeXinChieuVe = new System.Collections.ObjectModel.ObservableCollection<Common.Models.DMLoaiChoVatLy>();
                    }
                    // Joins outbound and return lists and takes the entry with the smallest
                    // Status.Duration. Duration then becomes the whole seconds from now until that
                    // entry's ThoiHanGiuVe; for example, 90.7 seconds ahead gives 90, and a time
                    // already past gives a negative value. With no entries, Duration is 0.
                    var Lock_Cho = GarsaTec.Common.Helpers.Settings.DanhSachVeXinChieuDi.Concat(GarsaTec.Common.Helpers.Settings.DanhSachVeXinChieuVe).OrderBy(x => x.Status.Duration).FirstOrDefault();
                    if (Lock_Cho == null)
                    {
                        GarsaTec.Common.Helpers.Settings.Duration = 0;
                    }
                    else
                    {
                        GarsaTec.Common.Helpers.Settings.Duration = (int)(Lock_Cho.ThoiHanGiuVe - DateTime.Now).TotalSeconds;
                    }
                    GarsaTec.Common.Helpers.Settings.TimerDuration.Enabled = true;
                    GarsaTec.Common.Helpers.Settings.TimerDuration.Start();
                }
                if (GarsaTec.Common.Helpers.Settings.TimerUpdateGUIBooking != null)
                {
                    GarsaTec.Common.Helpers.Settings.TimerUpdateGUIBooking.Enabled = true;
                    GarsaTec.Common.Helpers.Settings.TimerUpdateGUIBooking.Start();
                }
                if (GarsaTec.Common.Helpers.Settings.TimerFogotPassword != null)
                {
                    GarsaTec.Common.Helpers.Settings.TimerFogotPassword.Enabled = true;
                    GarsaTec.Common.Helpers.Settings.TimerFogotPassword.Start();
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
