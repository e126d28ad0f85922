/*
 * Builds in code the per-item template for a ticket list: a tappable stack holding a five-row,
 * three-column grid of labels and images. Most bindings read the item itself, while the tap
 * command and the caption texts read `cov`'s BindingContext, so those values come from one shared
 * source instead of each ticket. Several elements in the right column show or hide according to
 * separate boolean properties on the item, so the same template renders different states. Styles
 * and the icon font family are looked up by key through FindResource when each item is built.
 */
using System;
using System.Diagnostics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Infra.Common.Views;
using FFImageLoading.Forms;

namespace GarsaTec.MyTicket.Views
{
    public partial class MyTicketPage : ChildContentPage
    {
        /// <summary>
        /// The method returns a DataTemplate, not a view; the factory lambda runs each time the
        /// list creates an item, so every element below is new per item and none is shared between
        /// rows.
        /// </summary>
        private DataTemplate CreateTicketTemplate()
        {
            return new DataTemplate(() =>
            {
                // Shared by the downloaded-state label and the download glyph, so changing it
                // recolors both.
                var accent = Color.FromHex("#1993D9");

                var root = new StackLayout
                {
                    Margin = new Thickness(0),
                    Spacing = 0
                };
                // The recognizer sits on root, so a tap anywhere in the item fires it; the command
                // path goes through `cov`'s BindingContext, while the parameter binding "." passes
                // the item itself, so one command receives whichever ticket was tapped.
                var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.TapVeDienTuCommand", source: cov));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                root.GestureRecognizers.Add(tap);

                var grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, 5)
                };
                // Row 0 has a fixed height of one unit and holds only the separator; rows 1 to 4
                // are Auto and take their height from content.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // Column 0 is 40 units wide for the icon, column 1 takes whatever width is left,
                // and column 2 is sized by the right-aligned content in rows 1 to 3.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                // The one-unit width request does not limit it, because FillAndExpand and the
                // three-column span stretch it across the grid; its height is bounded by row 0.
                var separator = new BoxView
                {
                    Color = Color.FromHex("#F0F0F0"),
                    WidthRequest = 1,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(separator, 0);
                Grid.SetColumn(separator, 0);
                Grid.SetColumnSpan(separator, 3);
                grid.Children.Add(separator);

                // AspectFill scales the image to cover the whole cell, cropping whatever
                // overflows; spanning rows 1 to 3 lets the icon sit beside all three text lines.
                var icon = new CachedImage
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(5, 5, 5, 5),
                    Aspect = Aspect.AspectFill
                };
                icon.SetBinding(CachedImage.SourceProperty, new Binding("Icon"));
                Grid.SetRow(icon, 1);
                Grid.SetColumn(icon, 0);
                Grid.SetRowSpan(icon, 3);
                grid.Children.Add(icon);

                // Column 1 carries three stacked lines, one per row: HoTen, DoiTuongText and
                // GiayTo.
                var hoTen = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Start,
                    Style = (Style)FindResource("MedReg")
                };
                hoTen.SetBinding(Label.TextProperty, new Binding("HoTen"));
                Grid.SetRow(hoTen, 1);
                Grid.SetColumn(hoTen, 1);
                grid.Children.Add(hoTen);

                var doiTuong = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Start,
                    Style = (Style)FindResource("MedLight"),
                    VerticalTextAlignment = TextAlignment.Center
                };
                doiTuong.SetBinding(Label.TextProperty, new Binding("DoiTuongText"));
                Grid.SetRow(doiTuong, 2);
                Grid.SetColumn(doiTuong, 1);
                grid.Children.Add(doiTuong);

                var giayTo = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Style = (Style)FindResource("MedReg")
                };
                giayTo.SetBinding(Label.TextProperty, new Binding("GiayTo"));
                Grid.SetRow(giayTo, 3);
                Grid.SetColumn(giayTo, 1);
                grid.Children.Add(giayTo);

                // Row 1 of column 2 holds the seat label followed by the ticket status group, laid
                // out side by side and pushed to the right edge.
                var seatLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.End,
                    Spacing = 0
                };
                Grid.SetRow(seatLayout, 1);
                Grid.SetColumn(seatLayout, 2);

                var seatLabel = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.WordWrap,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalTextAlignment = TextAlignment.Center,
                    Style = (Style)FindResource("MedReg")
                };
                // Four bound spans joined by literal spaces: the captions ToaXeText and ChoSoText
                // come from `cov`'s context, the numbers ToaSo and ChoSo from the item; with
                // captions "A" and "B", ToaSo 3 and ChoSo 12, the label reads "A 3 B 12".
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
                seatLabel.FormattedText = seatText;
                seatLayout.Children.Add(seatLabel);

                // When IsShowIconTicket is false the whole group is hidden, whatever the inner
                // flags say, because hiding a parent hides its children.
                var ticketLayout = new StackLayout
                {
                    Spacing = 0,
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(2, 0, 0, 0)
                };
                ticketLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShowIconTicket"));

                var slash = new Label
                {
                    Style = (Style)FindResource("MedReg"),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.End,
                    Text = " / "
                };
                ticketLayout.Children.Add(slash);

                // This label and the next both bind TaiVeText and differ only in color;
                // IsDownloadedPDF and IsNotDownloadedPDF are read independently, so the item
                // decides which one shows, and both or neither show if the flags agree.
                var downloaded = new Label
                {
                    Style = (Style)FindResource("MedReg"),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.End,
                    TextColor = accent
                };
                downloaded.SetBinding(Label.TextProperty, new Binding("TaiVeText"));
                downloaded.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDownloadedPDF"));
                ticketLayout.Children.Add(downloaded);

                var notDownloaded = new Label
                {
                    Style = (Style)FindResource("MedReg"),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.End,
                    TextColor = Color.Red
                };
                notDownloaded.SetBinding(Label.TextProperty, new Binding("TaiVeText"));
                notDownloaded.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNotDownloadedPDF"));
                ticketLayout.Children.Add(notDownloaded);

                // Shown with the red label when IsNotDownloadedPDF is true; the glyph only renders
                // as intended if the FontAwesomeSolid resource names a font that contains it.
                var downloadIcon = new Label
                {
                    Text = "\uF56D",
                    Margin = new Thickness(3, 0, 0, 0),
                    FontSize = 18,
                    FontFamily = (string)FindResource("FontAwesomeSolid"),
                    TextColor = accent,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                downloadIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNotDownloadedPDF"));
                ticketLayout.Children.Add(downloadIcon);

                // The downloaded state pairs the accent label with this image; both bind
                // IsDownloadedPDF, so they appear and disappear together.
                var ticketImage = new CachedImage
                {
                    Source = ImageSource.FromFile("ticket_menu"),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 16,
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(3, 0, 0, 0)
                };
                ticketImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDownloadedPDF"));
                ticketLayout.Children.Add(ticketImage);

                // Its visibility follows IsShowProgressBar alone, so it can appear alongside
                // either download state.
                var progressImage = new CachedImage
                {
                    Source = ImageSource.FromFile("ic_startup"),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 16,
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(3, 0, 0, 0)
                };
                progressImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShowProgressBar"));
                ticketLayout.Children.Add(progressImage);

                // Row and column were set on seatLayout earlier as attached properties, so adding
                // it to the grid only now still places it in row 1, column 2.
                seatLayout.Children.Add(ticketLayout);
                grid.Children.Add(seatLayout);

                // Sits under the seat text in column 2, aligned to the end so it lines up with the
                // right edge of the rows above and below.
                var loaiCho = new Label
                {
                    Style = (Style)FindResource("MedLight"),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.End
                };
                loaiCho.SetBinding(Label.TextProperty, new Binding("TenLoaiChoText"));
                Grid.SetRow(loaiCho, 2);
                Grid.SetColumn(loaiCho, 2);
                grid.Children.Add(loaiCho);

                // Row 3 of column 2, beside GiayTo; EndAndExpand keeps the price against the right
                // edge.
                var priceLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0,
                    Margin = new Thickness(0)
                };
                Grid.SetRow(priceLayout, 3);
                Grid.SetColumn(priceLayout, 2);

                var priceLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.End,
                    Margin = new Thickness(0, 0, 0, 0)
                };
                // GiaVeText is drawn with a strikethrough, then two literal spaces, then
                // TienThuText in its own color, so the label reads like "GiaVeText  TienThuText"
                // with the first value crossed out.
                var priceText = new FormattedString();
                var giaVeSpan = new Span { TextDecorations = TextDecorations.Strikethrough };
                giaVeSpan.SetBinding(Span.TextProperty, new Binding("GiaVeText"));
                priceText.Spans.Add(giaVeSpan);
                priceText.Spans.Add(new Span { Text = "  " });
                var tienThuSpan = new Span { TextColor = Color.FromHex("#7588E2") };
                tienThuSpan.SetBinding(Span.TextProperty, new Binding("TienThuText"));
                priceText.Spans.Add(tienThuSpan);
                priceLabel.FormattedText = priceText;
                priceLayout.Children.Add(priceLabel);
                grid.Children.Add(priceLayout);

                // The returned-ticket message spans columns 1 and 2 of row 4, leaving the icon
                // column empty; its text is the shared VeDaTraLaiText caption, and
                // IsShowMesageTraVe on each item decides whether it shows.
                var traVe = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.End,
                    Style = (Style)FindResource("MedReg"),
                    TextColor = Color.Red
                };
                traVe.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShowMesageTraVe"));
                traVe.SetBinding(Label.TextProperty, new Binding("BindingContext.VeDaTraLaiText", source: cov));
                Grid.SetRow(traVe, 4);
                Grid.SetColumn(traVe, 1);
                Grid.SetColumnSpan(traVe, 2);
                grid.Children.Add(traVe);

                // The grid is root's only child, so root's margin, spacing and tap recognizer wrap
                // the whole item that the template returns.
                root.Children.Add(grid);
                return root;
            });
        }
    }
}
