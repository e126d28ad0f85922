using System;
using Infra.Common.Events;
using Infra.Common.Form.Helpers;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Infra.Common.ViewModels
{
    /// <summary>
    /// View model of a page shown in a tab of the main page. Besides the BaseViewModel helpers it
    /// raises TabChangedEvent when its tab becomes the current one, and drives the status strip at
    /// the top of the page: a failed server call (ErrorMessageEvent) shows the strip, and tapping
    /// it (ShowErorDetail) shows the message and hides the strip again.
    /// </summary>
    public class ChildBaseViewModel : BaseViewModel
    {
        private bool _isShowStatusBar;
        private string _statusBarText = "";
        private string _statusBarDetail = "";
        private Color _statusBarColor = Color.FromHex("#D9534F");
        private Color _statusBarTextColor = Color.White;

        public ChildBaseViewModel(INavigationService navigationService, IEventAggregator eventAggregator,
            IPageDialogService pageDialogService)
            : base(navigationService)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            ShowErorDetail = new DelegateCommand(OnShowErorDetail);
            SubscribeErrorMessages(eventAggregator);
        }

        protected IEventAggregator _eventAggregator { get; set; }
        protected IPageDialogService _pageDialogService { get; set; }

        /// <summary>
        /// Raised each time the tab holding this view model's page becomes the current tab.
        /// </summary>
        public event EventHandler TabChangedEvent;

        public bool IsShowStatusBar
        {
            get { return _isShowStatusBar; }
            set { SetProperty(ref _isShowStatusBar, value); }
        }

        public string StatusBarText
        {
            get { return _statusBarText; }
            set { SetProperty(ref _statusBarText, value); }
        }

        public Color StatusBarColor
        {
            get { return _statusBarColor; }
            set { SetProperty(ref _statusBarColor, value); }
        }

        public Color StatusBarTextColor
        {
            get { return _statusBarTextColor; }
            set { SetProperty(ref _statusBarTextColor, value); }
        }

        public DelegateCommand ShowErorDetail { get; }

        internal void OnTabChanged()
        {
            TabChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The subscription holds this view model only weakly: the event aggregator keeps its
        /// subscribers, and the pages' Destroy overrides do not reach this class, so a page that is
        /// gone must not be kept alive by it. The handler removes itself once the view model has
        /// been collected.
        /// </summary>
        private void SubscribeErrorMessages(IEventAggregator eventAggregator)
        {
            if (eventAggregator == null)
            {
                return;
            }
            var self = new WeakReference<ChildBaseViewModel>(this);
            var errorEvent = eventAggregator.GetEvent<ErrorMessageEvent>();
            Action<AppEventData> handler = null;
            handler = data =>
            {
                if (self.TryGetTarget(out var viewModel))
                {
                    viewModel.OnErrorMessage(data);
                }
                else
                {
                    errorEvent.Unsubscribe(handler);
                }
            };
            errorEvent.Subscribe(handler, ThreadOption.UIThread);
        }

        private void OnErrorMessage(AppEventData data)
        {
            _statusBarDetail = data?.Message ?? "";
            StatusBarText = TranslateExtension.GetStringTransplated("Error_message");
            IsShowStatusBar = true;
        }

        private async void OnShowErorDetail()
        {
            IsShowStatusBar = false;
            if (_pageDialogService != null && !string.IsNullOrEmpty(_statusBarDetail))
            {
                await _pageDialogService.DisplayAlertAsync(StatusBarText, _statusBarDetail,
                    TranslateExtension.GetStringTransplated("Close"));
            }
        }
    }
}
