using System;
using System.Collections.Generic;
using GarsaTec.Common.Dto;
using GarsaTec.Common.Models;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.CheckOut.Controls.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KhuyenMaiPopup : PopupPage
    {
        private HanhKhach _ve;

        /// <summary>
        /// Lists the promotions that apply to one ticket; the list is empty when none applies.
        /// </summary>
        public KhuyenMaiPopup(HanhKhach ve)
        {
            InitializeComponent();
            _ve = ve;
            BindableLayout.SetItemsSource(listKhuyenMai, _ve?.ListKhuyenMaiApDung ?? new List<CalcListKhuyenMai>());
        }

        /// <summary>
        /// The picked promotion becomes the ticket's applied one and is sent back through
        /// "UpdateKhuyenMai"; the passenger page then recomputes the ticket's price.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            CalcListKhuyenMai item = (CalcListKhuyenMai)((sender as StackLayout).BindingContext);
            foreach (var khuyenMai in _ve.ListKhuyenMaiApDung)
            {
                khuyenMai.IsSelected = khuyenMai == item;
            }
            _ve.KhuyenMaiApDung = item;
            MessagingCenter.Send(this, "UpdateKhuyenMai", _ve);
            await PopupNavigation.Instance.PopAsync();
        }

        private async void imgback_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
