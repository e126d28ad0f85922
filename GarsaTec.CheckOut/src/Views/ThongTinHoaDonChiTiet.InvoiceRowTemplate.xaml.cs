/*
 * Builds the code-defined row template for an invoice list as a four-column grid bound to each row
 * item. TaoNhanThongTin makes the three text labels, each bound to one property path, and
 * TimTaiNguyen resolves styles and fonts from the page's resources before the application's. The
 * delete label takes its visibility and command from cov's BindingContext, passing the row item as
 * the command parameter.
 */
using GarsaTec.CheckOut.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.CheckOut.Views
{
    public partial class ThongTinHoaDonChiTiet : ContentPage
    {
        // Builds one invoice row: company, tax number, address and a delete icon.
        private DataTemplate TaoMauHoaDon()
        {
            // The factory runs per created cell, so each row gets its own grid, labels and gesture
            // recognizer.
            return new DataTemplate(() =>
            {
                var luoi = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(5),
                    ColumnSpacing = 0
                };
                // Each row item's BackGroundColor property sets its own row color.
                luoi.SetBinding(VisualElement.BackgroundColorProperty, "BackGroundColor");
                luoi.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                luoi.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                luoi.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                luoi.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // Three star columns share what the fixed 30-unit icon column leaves: a 330-wide
                // row minus 10 padding and 30 gives about 96.7 each.
                luoi.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });

                luoi.Children.Add(TaoNhanThongTin("CongTy"), 0, 0);
                luoi.Children.Add(TaoNhanThongTin("MST"), 1, 0);
                luoi.Children.Add(TaoNhanThongTin("DiaChi"), 2, 0);

                // The font resource must be stored as OnPlatform<string> for the cast, which then
                // yields the current platform's value.
                var nutXoa = new Label
                {
                    Text = "\uF1F8",
                    FontSize = 16,
                    FontFamily = (OnPlatform<string>)TimTaiNguyen("FontAwesomeSolid"),
                    TextColor = Color.FromRgb(152, 152, 152),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                // These bindings read cov's BindingContext, shared by every row, not the row item.
                nutXoa.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsChonXoa", source: cov));

                var chamXoa = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                chamXoa.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.TapXoaHoaDonCommand", source: cov));
                // "." passes the row item itself as the parameter.
                chamXoa.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                nutXoa.GestureRecognizers.Add(chamXoa);

                luoi.Children.Add(nutXoa, 3, 0);

                return new ViewCell { View = luoi };
            });
        }

        private Label TaoNhanThongTin(string duongDan)
        {
            var nhan = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                Style = (Style)TimTaiNguyen("SmallReg")
            };
            nhan.SetBinding(Label.TextProperty, duongDan);
            return nhan;
        }

        private object TimTaiNguyen(string khoa)
        {
            // A key missing here and in the application dictionary makes the fallback indexer
            // throw.
            if (Resources != null && Resources.TryGetValue(khoa, out var giaTri))
                return giaTri;
            return Application.Current.Resources[khoa];
        }
    }
}
