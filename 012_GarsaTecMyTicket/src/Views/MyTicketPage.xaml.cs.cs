using System;
using Prism.Commands;
using Prism.Navigation;
using Infra.Common.Views;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Toast;
using Prism.Ioc;
using Prism.Services;
using Rg.Plugins.Popup.Services;

namespace GarsaTec.MyTicket.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyTicketPage : ChildContentPage
    {
        
        public MyTicketPage(string alias = "")
        {
            InitializeComponent();
            // The flag is flipped before DisplayScreen because the redraw reads IsInvoice to
            // choose which views to show.
            this.lblToogle.TargetCommand = new DelegateCommand(() =>
                {
                    this.IsInvoice = !this.IsInvoice;
                    this.DisplayScreen();
                });
        }

        public bool IsInvoice
        {
            get => this._isInvoid;
            set => SetProperty(ref this._isInvoid, value);
        }
        public bool IsPayment
        {
            get => this._isNeedPayment;
            set => SetProperty(ref this._isNeedPayment, value);
        }
        public bool IsDetailed
        {
            get => this._isDetail;
            set => SetProperty(ref this._isDetail, value);
        }
        private void DisplayScreen()
        {
            this.lblToogle.Text = this.IsInvoice ? "hóa đơn" : "vé";
            // The login box is re-checked on every redraw, so it follows the login state at the
            // moment of the switch.
            this.boxLogIn.IsVisible = !_MyTicketPageViewModel.CheckLogin();
            bool isInvice = this.IsInvoice;
            this.tickets.IsVisible = !isInvice;
            this.DetailInvoice.IsVisible = isInvice;
            this.checkPayment.IsVisible = !isInvice;
            // Leaving invoice mode resets the invoice detail to its first tab, so the next switch
            // back to invoices opens on tab 0.
            if(isInvice == false)
            {
                this.DetailInvoice.TabSelected = 0;
            }
        }

        /// <summary>
        /// Tapping refresh toggles the mode the same way the label command does.
        /// </summary>
        private void TapRefresh_Tapped(object sender, EventArgs e)
        {
            this.IsInvoice = !this.IsInvoice;
            this.DisplayScreen();
        }

        private void TapCheckPayment_Tapped(object sender, EventArgs e)
        {
            // The branch below reads the new value: true opens the payment panel, false closes it.
            this.IsPayment = !this.IsPayment;
            if (this.IsPayment)
            {
                this.AbsPayment.IsVisible = true;
                this.AbsPayment.AnchorX = 0;
                this.AbsPayment.IsVisible = true;
                this.AbsPayment.AnchorX = 1;
                // The slide animation is not awaited, so the title is set while the panel is still
                // moving.
                this.AbsPayment.TranslateTo(0, 0);
                this.lblTitle.Text = "THANH TOÁN";
            }
            else
            {
                this.AbsDetail.IsVisible = true;
                this.AbsPayment.AnchorX = 1;
                this.AbsDetail.IsVisible = false;
                this.AbsPayment.AnchorX = 1;
                // Closing the payment panel reloads the list, so tickets paid for in the panel
                // show up without a manual refresh.
                this.ReloadData();
                this.lblTitle.Text = "TIẾN HÀNH THO TÁC YÊU CẦU TIẾP THEO";
            }
        }


        private void TapIsDetailed_Tapped(object sender, EventArgs e)
        {
            this.IsDetailed = !this.IsDetailed;
            if (this.IsDetailed)
            {
                this.AbsDetail.IsVisible = true;
                this.AbsDetail.AnchorX = 0;
                this.AbsDetail.IsVisible = true;
                this.AbsDetail.AnchorX = 1;
                this.AbsDetail.TranslateTo(0, 0);
                this.lblTitle.Text = "THANH TOÁN";
            }
            else
            {
                this.AbsDetail.IsVisible = true;
                this.AbsDetail.AnchorX = 1;
            }

        }

        /// <summary>
        /// All flags start false, so the page starts in ticket mode with both panels closed.
        /// </summary>
        bool _isInvoid = false;
        bool _isNeedPayment = false;
        bool _isDetail = false;
    }
}
