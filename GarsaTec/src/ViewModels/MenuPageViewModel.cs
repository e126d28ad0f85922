/*
 * Builds the personal tab's menu rows from the sign-in state and acts on a tapped row.
 * LoadMenuItems makes a new collection each time and swaps it into MenuItems. The list is rebuilt
 * on construction, on RefreshDataEvent, on the "Login" message, on a "language" message and after
 * sign-out. A tapped row's Name decides the action: "Language" flips the culture, "Logout"
 * publishes DoLogout, and any other name is navigated to as a page.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using Infra.Common.Events;
using Infra.Common.ViewModels;
using GarsaTec.Common.Services;
using GarsaTec.Models;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace GarsaTec.ViewModels
{
    /// <summary>
    /// The personal tab: account pages for a guest or a signed-in user, the language switch and
    /// sign-out.
    /// </summary>
    public class MenuPageViewModel : ChildBaseViewModel
    {
        private readonly ICommonDataService _commonDataService;
        private ObservableCollection<MenuItemModel> _menuItems;

        public MenuPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator,
            IPageDialogService pageDialogService, ICommonDataService commonDataService)
            : base(navigationService, eventAggregator, pageDialogService)
        {
            _commonDataService = commonDataService;
            NavigateCommand = new DelegateCommand<object>(OnNavigateCommandExecuted);
            // Fill the list once here, so the tab has rows before any event or message arrives.
            LoadMenuItems();
            // The items follow the sign-in state and the language.
            _eventAggregator.GetEvent<RefreshDataEvent>().Subscribe(LoadMenuItems, ThreadOption.UIThread);
            // The "Login" message can arrive off the UI thread, so the rebuild is posted to the
            // main thread.
            MessagingCenter.Subscribe<object>(this, "Login", (sender) => Device.BeginInvokeOnMainThread(LoadMenuItems));
            // New MenuItemModel objects make the bound rows read TitleTranslated again under the
            // new culture.
            MessagingCenter.Subscribe<CommonDataService, string>(this, "language", (sender, key) => LoadMenuItems());
        }

        public DelegateCommand<object> NavigateCommand { get; }

        public ObservableCollection<MenuItemModel> MenuItems
        {
            get { return _menuItems; }
            set { SetProperty(ref _menuItems, value); }
        }

        /// <summary>
        /// The collection is built whole and then set in one step, so the bound list gets a single
        /// change notice instead of one per row.
        /// </summary>
        private void LoadMenuItems()
        {
            var items = new ObservableCollection<MenuItemModel>();
            // A null or empty UserName counts as a guest, who gets four sign-in rows; a signed-in
            // user gets three account rows instead.
            if (string.IsNullOrEmpty(GarsaTec.Common.Helpers.Settings.Current.UserName))
            {
                items.Add(new MenuItemModel { Name = "Login", Title = "Login", IconSource = "\uf2f6" });
                items.Add(new MenuItemModel { Name = "OAuthLoginPage", Title = "Login_with_google_or_facebook", IconSource = "\uf1a0" });
                items.Add(new MenuItemModel { Name = "Register", Title = "Register", IconSource = "\uf234" });
                items.Add(new MenuItemModel { Name = "ForgotPassword", Title = "Forgot_password", IconSource = "\uf084" });
            }
            else
            {
                items.Add(new MenuItemModel { Name = "ProfilePage", Title = "Personal_information", IconSource = "\uf007" });
                items.Add(new MenuItemModel { Name = "AccountDetail", Title = "Account_detail", IconSource = "\uf2bb" });
                items.Add(new MenuItemModel { Name = "ChangePassword", Title = "Change_password", IconSource = "\uf023" });
            }
            // Language appears in both states and Logout only when signed in, so both a guest and
            // a user end up with five rows.
            items.Add(new MenuItemModel { Name = "Language", Title = "Language", IconSource = "\uf1ab" });
            if (!string.IsNullOrEmpty(GarsaTec.Common.Helpers.Settings.Current.UserName))
            {
                items.Add(new MenuItemModel { Name = "Logout", Title = "Logout", IconSource = "\uf2f5" });
            }
            MenuItems = items;
        }

        private async void OnNavigateCommandExecuted(object item)
        {
            // A payload that is not a menu row, null included, is ignored.
            if (!(item is MenuItemModel menuItem))
                return;
            switch (menuItem.Name)
            {
                case "Language":
                    // Switches between the two languages the resources hold.
                    var key = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo.Name == "vi-VN" ? "en-US" : "vi-VN";
                    // For example, from vi-VN the key is en-US; any other culture, en-US included,
                    // switches to vi-VN.
                    Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo = CultureInfo.CreateSpecificCulture(key);
                    _commonDataService.ChangeLanguageMessage(key);
                    break;
                case "Logout":
                    _eventAggregator.GetEvent<DoLogout>().Publish(true);
                    // Rebuild at once from the current UserName instead of waiting for another
                    // event.
                    LoadMenuItems();
                    break;
                default:
                    // Every other row, guest and account pages alike, opens the page whose name is
                    // its Name.
                    await NavigateAsync(menuItem.Name);
                    break;
            }
        }
    }
}
