using System;
using GarsaTec.Common.Models;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.CheckOut.Controls.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChiTietDoiTuongPopup : PopupPage
    {
        /// <summary>
        /// Help on one passenger type: its name and picture, and the rules in mess, one per line.
        /// </summary>
        public ChiTietDoiTuongPopup(PThuc item, string mess)
        {
            InitializeComponent();
            imgIcon.Source = item.Icon;
            lblTenDoiTuong.Text = item.TenPTTranslate;
            lblMoTa.Text = mess;
        }

        private async void imgback_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
