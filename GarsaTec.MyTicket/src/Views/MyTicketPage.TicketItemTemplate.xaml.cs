#pragma warning disable 612, 618
namespace GarsaTec.MyTicket.Views {
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using FFImageLoading.Forms;
    
    
    public partial class MyTicketPage : global::Infra.Common.Views.ChildContentPage {
        
        /// <summary>
        /// Builds one ticket row in code. Bindings without a source read the ticket item. Bindings
        /// with source cov read cov's BindingContext, which holds the tap command and the labels
        /// shared by every row. That only works if the element named "cov" is found when this runs.
        /// </summary>
        private View LoadTicketItemTemplate() {
            var cov = this.FindByName<Element>("cov");
            var downloadColor = Color.FromRgb(25, 147, 217);

            var root = new StackLayout {
                Margin = new Thickness(0),
                Spacing = 0,
            };

            var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // The command lives on cov's context, not on the ticket. The source is the element
            // itself, so the path has to start with BindingContext.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.TapVeDienTuCommand", source: cov));
            // The path "." passes the whole ticket item to the command.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            root.GestureRecognizers.Add(tapGesture);

            var grid = new Grid {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 5),
            };
            // Row 0 is one unit high and holds only the separator line. Rows 1 to 4 size to their
            // content. The columns are a 40-wide icon, the stretching text column, and a right
            // column sized to the seat and price text.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // The line's thickness comes from the 1-unit row it sits in. Its width fills all three
            // columns, so WidthRequest = 1 does not decide it.
            var separator = new BoxView {
                Color = Color.FromRgb(240, 240, 240),
                WidthRequest = 1,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            Grid.SetRow(separator, 0);
            Grid.SetColumn(separator, 0);
            Grid.SetColumnSpan(separator, 3);
            grid.Children.Add(separator);

            var icon = new CachedImage {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(5, 5, 5, 5),
                Aspect = Aspect.AspectFill,
            };
            icon.SetBinding(CachedImage.SourceProperty, new Binding("Icon"));
            Grid.SetRow(icon, 1);
            Grid.SetColumn(icon, 0);
            // The icon covers rows 1 to 3, beside the three text lines, and leaves row 4 free for
            // the refund notice.
            Grid.SetRowSpan(icon, 3);
            grid.Children.Add(icon);

            var lblHoTen = new Label {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = (Style)FindResource("MedReg"),
            };
            lblHoTen.SetBinding(Label.TextProperty, new Binding("HoTen"));
            Grid.SetRow(lblHoTen, 1);
            Grid.SetColumn(lblHoTen, 1);
            grid.Children.Add(lblHoTen);

            var lblDoiTuong = new Label {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = (Style)FindResource("MedLight"),
                VerticalTextAlignment = TextAlignment.Center,
            };
            lblDoiTuong.SetBinding(Label.TextProperty, new Binding("DoiTuongText"));
            Grid.SetRow(lblDoiTuong, 2);
            Grid.SetColumn(lblDoiTuong, 1);
            grid.Children.Add(lblDoiTuong);

            var lblGiayTo = new Label {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Style = (Style)FindResource("MedReg"),
            };
            lblGiayTo.SetBinding(Label.TextProperty, new Binding("GiayTo"));
            Grid.SetRow(lblGiayTo, 3);
            Grid.SetColumn(lblGiayTo, 1);
            grid.Children.Add(lblGiayTo);

            // Right-hand cell of row 1: the seat text followed by the download status group.
            var seatLayout = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.End,
                Spacing = 0,
            };
            Grid.SetRow(seatLayout, 1);
            Grid.SetColumn(seatLayout, 2);

            var lblToaCho = new Label {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)FindResource("MedReg"),
            };
            // The words come from the page context and the numbers from the ticket. With ToaSo 3
            // and ChoSo 12 this reads "<ToaXeText> 3 <ChoSoText> 12". The spaces are separate
            // spans because a bound span's text is replaced whole.
            var seatText = new FormattedString();
            var toaXeSpan = new Span();
            toaXeSpan.SetBinding(Span.TextProperty, new Binding("BindingContext.ToaXeText", source: cov));
            seatText.Spans.Add(toaXeSpan);
            seatText.Spans.Add(new Span { Text = " " });
            var toaSoSpan = new Span();
            toaSoSpan.SetBinding(Span.TextProperty, new Binding("ToaSo"));
            seatText.Spans.Add(toaSoSpan);
            seatText.Spans.Add(new Span { Text = " " });
            var choSoTextSpan = new Span();
            choSoTextSpan.SetBinding(Span.TextProperty, new Binding("BindingContext.ChoSoText", source: cov));
            seatText.Spans.Add(choSoTextSpan);
            seatText.Spans.Add(new Span { Text = " " });
            var choSoSpan = new Span();
            choSoSpan.SetBinding(Span.TextProperty, new Binding("ChoSo"));
            seatText.Spans.Add(choSoSpan);
            lblToaCho.FormattedText = seatText;
            seatLayout.Children.Add(lblToaCho);

            var ticketIconLayout = new StackLayout {
                Spacing = 0,
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(2, 0, 0, 0),
            };
            // When IsShowIconTicket is false, the whole group is hidden, whatever its inner flags
            // say.
            ticketIconLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShowIconTicket"));

            var lblSeparator = new Label {
                Style = (Style)FindResource("MedReg"),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
                Text = " / ",
            };
            ticketIconLayout.Children.Add(lblSeparator);

            // This label and the next share TaiVeText and differ only in colour. IsDownloadedPDF
            // and IsNotDownloadedPDF pick which one shows. Both flags are separate item
            // properties, so the item must keep them opposite or both labels appear.
            var lblTaiVeDownloaded = new Label {
                Style = (Style)FindResource("MedReg"),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = downloadColor,
            };
            lblTaiVeDownloaded.SetBinding(Label.TextProperty, new Binding("TaiVeText"));
            lblTaiVeDownloaded.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDownloadedPDF"));
            ticketIconLayout.Children.Add(lblTaiVeDownloaded);

            var lblTaiVeNotDownloaded = new Label {
                Style = (Style)FindResource("MedReg"),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.Red,
            };
            lblTaiVeNotDownloaded.SetBinding(Label.TextProperty, new Binding("TaiVeText"));
            lblTaiVeNotDownloaded.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNotDownloadedPDF"));
            ticketIconLayout.Children.Add(lblTaiVeNotDownloaded);

            // The glyph comes from the FontAwesomeSolid resource font. It shows together with the
            // red label, only while the PDF is not downloaded.
            var lblDownloadIcon = new Label {
                Text = "\uF56D",
                Margin = new Thickness(3, 0, 0, 0),
                FontSize = 18,
                FontFamily = (string)FindResource("FontAwesomeSolid"),
                TextColor = downloadColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
            };
            lblDownloadIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNotDownloadedPDF"));
            ticketIconLayout.Children.Add(lblDownloadIcon);

            // The ticket image pairs with the blue label. The progress image below has its own
            // flag and can show alongside either state.
            var imgTicket = new CachedImage {
                Source = ImageSource.FromFile("ticket_menu"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 16,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(3, 0, 0, 0),
            };
            imgTicket.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDownloadedPDF"));
            ticketIconLayout.Children.Add(imgTicket);

            var imgProgress = new CachedImage {
                Source = ImageSource.FromFile("ic_startup"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 16,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(3, 0, 0, 0),
            };
            imgProgress.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShowProgressBar"));
            ticketIconLayout.Children.Add(imgProgress);

            seatLayout.Children.Add(ticketIconLayout);
            grid.Children.Add(seatLayout);

            // Wraps inside the auto-sized right column instead of widening it.
            var lblTenLoaiCho = new Label {
                LineBreakMode = LineBreakMode.WordWrap,
                Style = (Style)FindResource("MedLight"),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
            };
            lblTenLoaiCho.SetBinding(Label.TextProperty, new Binding("TenLoaiChoText"));
            Grid.SetRow(lblTenLoaiCho, 2);
            Grid.SetColumn(lblTenLoaiCho, 2);
            grid.Children.Add(lblTenLoaiCho);

            var priceLayout = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Margin = new Thickness(0),
            };
            Grid.SetRow(priceLayout, 3);
            Grid.SetColumn(priceLayout, 2);

            var lblGiaVe = new Label {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
                Margin = new Thickness(0, 0, 0, 0),
            };
            var priceText = new FormattedString();
            // The list price is struck through, and the amount charged follows after two spaces in
            // its own colour.
            var giaVeSpan = new Span { TextDecorations = TextDecorations.Strikethrough };
            giaVeSpan.SetBinding(Span.TextProperty, new Binding("GiaVeText"));
            priceText.Spans.Add(giaVeSpan);
            priceText.Spans.Add(new Span { Text = "  " });
            var tienThuSpan = new Span { TextColor = Color.FromRgb(117, 136, 226) };
            tienThuSpan.SetBinding(Span.TextProperty, new Binding("TienThuText"));
            priceText.Spans.Add(tienThuSpan);
            lblGiaVe.FormattedText = priceText;
            priceLayout.Children.Add(lblGiaVe);
            grid.Children.Add(priceLayout);

            var lblVeDaTraLai = new Label {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
                Style = (Style)FindResource("MedReg"),
                TextColor = Color.Red,
            };
            // Visibility is set per ticket, but the text comes from the page context. The notice
            // spans the middle and right columns of the last row.
            lblVeDaTraLai.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShowMesageTraVe"));
            lblVeDaTraLai.SetBinding(Label.TextProperty, new Binding("BindingContext.VeDaTraLaiText", source: cov));
            Grid.SetRow(lblVeDaTraLai, 4);
            Grid.SetColumn(lblVeDaTraLai, 1);
            Grid.SetColumnSpan(lblVeDaTraLai, 2);
            grid.Children.Add(lblVeDaTraLai);

            root.Children.Add(grid);
            return root;
        }
    }
}
