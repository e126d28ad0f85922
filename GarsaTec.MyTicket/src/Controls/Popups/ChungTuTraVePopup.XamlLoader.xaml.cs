/*
 * Builds this popup's interface at runtime from its XAML markup, then looks up each named element
 * in the loaded tree and stores it in a field of the same name. The lookups depend on the load
 * having run first, because each name is registered in the page's name scope only while the markup
 * is parsed.
 */
using GarsaTec.CheckOut;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.MyTicket.Controls.Popups
{
    [XamlFilePath("Controls/Popups/ChungTuTraVePopup.xaml")]
    public partial class ChungTuTraVePopup : PopupPage
    {
        /// <summary>
        /// Runs the load and then the lookups, in that order.
        /// </summary>
        private void __InitComponentRuntime()
        {
            // Parses the markup and applies it to this existing instance rather than creating a
            // new page.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml<GarsaTec.MyTicket.Controls.Popups.ChungTuTraVePopup>(this, typeof(GarsaTec.MyTicket.Controls.Popups.ChungTuTraVePopup));
            // Each lookup's type argument must match the element's type in the markup, or the cast
            // fails.
            this.chungtutrave = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Rg.Plugins.Popup.Pages.PopupPage>((global::Xamarin.Forms.Element)this, "chungtutrave");
            // These three are Spans, pieces of formatted text inside a label, not standalone
            // views.
            this.lblMaBBTraVe = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Span>((global::Xamarin.Forms.Element)this, "lblMaBBTraVe");
            this.lblNguoiTra = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Span>((global::Xamarin.Forms.Element)this, "lblNguoiTra");
            this.lblNgayTra = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Span>((global::Xamarin.Forms.Element)this, "lblNgayTra");
            this.lblThongTinTraVe = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "lblThongTinTraVe");
            this.lvVeTra = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ListView>((global::Xamarin.Forms.Element)this, "lvVeTra");
            this.lblTongTien = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "lblTongTien");
            this.lblTongLePhi = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "lblTongLePhi");
            this.lblTongTienTra = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "lblTongTienTra");
            this.lblThongBao = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "lblThongBao");
        }
    }
}
