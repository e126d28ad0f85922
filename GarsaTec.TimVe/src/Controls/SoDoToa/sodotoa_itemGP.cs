using System;
using System.Globalization;
using GarsaTec.Common.Models;
using GarsaTec.TimVe.ViewModels;
using Xamarin.Forms;

namespace GarsaTec.TimVe.Controls.SoDoToa
{
    /// <summary>
    /// One seat of a seat map. Its BindingContext is the seat (DMLoaiChoVatLy), or null where the
    /// map has no seat; it shows the seat number coloured by the seat's state, and a tap hands the
    /// seat to the detail page's ChonChoCommand.
    /// </summary>
    public class sodotoa_itemGP : ContentView
    {
        public static readonly BindableProperty ParentContextProperty =
            BindableProperty.Create(
                propertyName: nameof(ParentContext),
                returnType: typeof(object),
                declaringType: typeof(sodotoa_itemGP),
                defaultValue: default(object));

        /// <summary>
        /// The detail page's view model (ChiTietTauPageViewModel), passed down by the cell.
        /// </summary>
        public object ParentContext
        {
            get { return GetValue(ParentContextProperty); }
            set { SetValue(ParentContextProperty, value); }
        }

        public sodotoa_itemGP()
        {
            var converter = new TrangThaiChoConverter();

            var choSo = new Label
            {
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            choSo.SetBinding(Label.TextProperty, "ChoSo");
            choSo.SetBinding(Label.TextColorProperty, new Binding("Status.Status", converter: converter, converterParameter: "text"));

            var khung = new Frame
            {
                Padding = new Thickness(0),
                CornerRadius = 3,
                HasShadow = false,
                HeightRequest = 35,
                BorderColor = Color.FromHex("#CCD0D4"),
                Content = choSo
            };
            // With no seat here (a null BindingContext) the place stays blank: the frame is hidden.
            khung.SetBinding(BackgroundColorProperty, new Binding("Status.Status", converter: converter, converterParameter: "background") { FallbackValue = Color.Transparent });
            khung.SetBinding(IsVisibleProperty, new Binding(".", converter: converter, converterParameter: "visible") { FallbackValue = false });

            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tap.Tapped += OnTapped;
            khung.GestureRecognizers.Add(tap);

            Content = khung;
        }

        private void OnTapped(object sender, EventArgs e)
        {
            var cho = BindingContext as DMLoaiChoVatLy;
            var parent = ParentContext as ChiTietTauPageViewModel;
            if (cho != null && parent != null)
            {
                parent.ChonChoCommand.Execute(cho);
            }
        }

        /// <summary>
        /// Seat state to colour: 0 held by this user (blue), 1 sold or not for sale (grey), 2 held
        /// by someone else (orange), 3 free (white); anything else light grey.
        /// </summary>
        private sealed class TrangThaiChoConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if ((parameter as string) == "visible")
                {
                    return value is DMLoaiChoVatLy;
                }
                short? status = value == null ? (short?)null : System.Convert.ToInt16(value);
                if ((parameter as string) == "text")
                {
                    return status == 0 ? Color.White : Color.FromHex("#4A4A4A");
                }
                switch (status)
                {
                    case 0:
                        return Color.FromHex("#2FA4E7");
                    case 1:
                        return Color.FromHex("#CCD0D4");
                    case 2:
                        return Color.FromHex("#F5A623");
                    case 3:
                        return Color.White;
                    default:
                        return Color.FromHex("#EEEEEE");
                }
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
    }
}
