/*
 * Backs the tabbed main page by supplying three tab titles. The titles are translated when the
 * page is navigated to, and again when CommonDataService sends a "language" message. The view
 * model also turns platform keyboard shown and hidden callbacks into KeyBoardShowEvent and
 * KeyBoardHideEvent publications. It shows an alert for each ErrorMessageEvent and switches to the
 * second tab on GoToMyTicketTabEvent. All subscriptions are made in the constructor, and the Prism
 * ones are delivered on the UI thread.
 */
using System;
using Infra.Common.Events;
using Infra.Common.Form.Helpers;
using Infra.Common.Services;
using Infra.Common.ViewModels;
using GarsaTec.Authentication.Services;
using GarsaTec.Common.Services;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;


namespace GarsaTec.ViewModels
{
    public class MainTabPageViewModel : BaseViewModel
    {
        private IKeyboardService _keyboard;
        private readonly IAuthenticationService _authenticationService;
        private readonly IEventAggregator _eventAggregator;

        public IPageDialogService _pageDialogService;
        private string _titleHome;
        private string _titleMyTicket;
        private string _titlePersonal;
        /// <summary>
        /// LastAction and LastMessage remember the last error that was shown, so an identical
        /// repeat can be skipped; LastMessage starts empty so Equals can be called before any error
        /// arrives.
        /// </summary>
        int LastAction;
        private string LastMessage = "";

        public MainTabPageViewModel(INavigationService navigationService, 
            IEventAggregator eventAggregator, 
            IAuthenticationService authenticationService, IPageDialogService pageDialogService)
            : base(navigationService)
        {
            _authenticationService = authenticationService;
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            // The keyboard service comes from DependencyService rather than the constructor, and
            // the next two lines subscribe to it directly.
            _keyboard = new Prism.Services.DependencyService().Get<IKeyboardService>();
            _keyboard.KeyboardIsShown += OnKeyBoardShow;
            _keyboard.KeyboardIsHidden += OnKeyBoardHide;
            _eventAggregator.GetEvent<ErrorMessageEvent>().Subscribe(onErrorMessageEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<GarsaTec.Common.Events.GoToMyTicketTabEvent>().Subscribe(onGoToTabEvent, ThreadOption.UIThread);
            // Re-translates the titles while the page is alive, so the tab headers follow a
            // language change without navigating again.
            MessagingCenter.Subscribe < CommonDataService,String>(this,"language", (sender, key) =>
             {
                 TitleHome=TranslateExtension.GetStringTransplated("Buy_ticket");
                 TitleMyTicket=TranslateExtension.GetStringTransplated("My_ticket");
                 TitlePersonal=TranslateExtension.GetStringTransplated("Personal");
             });
        }
        private void OnKeyBoardShow(object sender, System.EventArgs e)
        {
            _eventAggregator.GetEvent<KeyBoardShowEvent>().Publish(null);
        }

        private void OnKeyBoardHide(object sender, System.EventArgs e)
        {
            _eventAggregator.GetEvent<KeyBoardHideEvent>().Publish(null);
        }
        public override void OnNavigatedTo(INavigationParameters parameters)
        {

            base.OnNavigatedTo(parameters);
            TitleHome=TranslateExtension.GetStringTransplated("Buy_ticket");
            TitleMyTicket=TranslateExtension.GetStringTransplated("My_ticket");
            TitlePersonal=TranslateExtension.GetStringTransplated("Personal");

        }

        public string TitleHome
        {
            get { return _titleHome; }
            set { SetProperty(ref _titleHome, value, ()=>RaisePropertyChanged("TitleHome")); }
        }
        public string TitleMyTicket
        {
            get { return _titleMyTicket; }
            set { SetProperty(ref _titleMyTicket, value, () => RaisePropertyChanged("TitleMyTicket")); }
        }
        public string TitlePersonal
        {
            get { return _titlePersonal; }
            set { SetProperty(ref _titlePersonal, value, () => RaisePropertyChanged("TitlePersonal")); }
        }
        void onErrorMessageEvent(AppEventData data)
        {
            // Two consecutive events with the same Action and Message, for example Action 3 and
            // "Timeout" twice, produce only one alert.
            if (LastAction == data.Action && LastMessage.Equals(data.Message))
                return;
            LastAction = data.Action;
            // A null message is stored as an empty string, so the Equals call above never runs on
            // null.
            LastMessage = data.Message==null?"":data.Message;
            // The alert task is discarded, so the handler returns without waiting for the dialog
            // to close.
            _ = _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Error_message"), data.Message, TranslateExtension.GetStringTransplated("Close"));
        }
        void onGoToTabEvent(Infra.Common.Events.BackGrndMsg msg)
        {
            try
            {
                // If the main page is not a TabbedPage, the cast yields null and nothing changes.
                var tabbedPage = Xamarin.Forms.Application.Current.MainPage as Xamarin.Forms.TabbedPage;
                if (null != tabbedPage)
                {
                    // Any exception here, such as the page having fewer than two children, is
                    // swallowed by the empty catch.
                    tabbedPage.CurrentPage = tabbedPage.Children[1];
                }
            }  catch (Exception)
            {
            }
        }
    }
}
