/*
 * Builds, in code, the template for each ticket row in a list: a tappable StackLayout wrapping one
 * grid with a separator row, three content rows and a final stretching row. Tapping a row runs the
 * ItemSelectedCommand on the BindingContext of cov, passing the row's own item. The left column
 * holds a check box, the middle column holds passenger details and a message, and the right column
 * holds seat, seat class, ticket id, price and fee. Text comes from bindings on the item plus
 * translated captions, and fonts come from the "MedReg" and "MedLight" styles in application
 * resources.
 */
using System;
using FFImageLoading.Forms;
using Infra.Common.Form.Helpers;
using Xamarin.Forms;

namespace GarsaTec.MyTicket.Views
{
    public partial class ThongTinTraVePage : Infra.Common.Views.ChildContentPage
    {
        /// <summary>
        /// The factory lambda runs once for every row the list creates, so each row gets its own
        /// gesture, views and spans; rows share only the resource styles and the cov binding
        /// source.
        /// </summary>
        DataTemplate LoadDataTemplate() =>
            new DataTemplate(() =>
            {
                var tap = new TapGestureRecognizer() { NumberOfTapsRequired = 1 };
                // The binding reads from cov rather than from the row, because the row's
                // BindingContext is the item itself, while the command is looked up on cov's
                // BindingContext.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ItemSelectedCommand", source: cov));
                // The path "." binds the parameter to the whole item, so the command receives the
                // tapped ticket object.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                // The tap recognizer is attached to the outer layout, so a tap anywhere on the
                // row, including empty space, runs the command.
                var root = new StackLayout { Margin = new Thickness(0), Spacing = 0, GestureRecognizers = { tap } };
                var grid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(0, 5), ColumnSpacing = 0 };
                // Row layout: row 0 is 1 unit high for the separator, rows 1 to 3 size to their
                // content, and row 4 takes any leftover height.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                // Column layout: a fixed 50-unit column for the check box, a star column for
                // passenger text, and an auto column whose width is set by the widest view in
                // column 2 across all rows.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                // The separator spans all three columns, and its height is held to 1 unit by row
                // 0.
                var separator = new BoxView { Color = (Color)new ColorTypeConverter().ConvertFromInvariantString("#F0F0F0"), WidthRequest = 1, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand };
                Grid.SetRow(separator, 0);
                Grid.SetColumn(separator, 0);
                Grid.SetColumnSpan(separator, 3);
                grid.Children.Add(separator);
                var checkBoxLayout = new StackLayout { Spacing = 0, Margin = new Thickness(0), HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Horizontal };
                Grid.SetRow(checkBoxLayout, 1);
                Grid.SetColumn(checkBoxLayout, 0);
                // Spanning rows 1 to 4 lets the check frame, which uses CenterAndExpand, sit in
                // the vertical middle of the whole row body rather than beside the name alone.
                Grid.SetRowSpan(checkBoxLayout, 4);
                var frame = new Frame
                {
                    Margin = new Thickness(5),
                    BackgroundColor = Color.FromHex("#C2E8FF"),
                    Padding = new Thickness(3),
                    CornerRadius = 2,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.Start,
                    HasShadow = false,
                    BorderColor = Color.Black,
                };
                // These row and column values are ignored because the frame sits inside
                // checkBoxLayout, not directly in grid.
                Grid.SetRow(frame, 0);
                Grid.SetColumn(frame, 0);

                // The frame and the tick inside it are bound separately: IsShowCheckTraVe controls
                // whether the box appears at all, and IsCheckedTraVe controls the tick. When the
                // box is shown but unchecked, it appears as an empty light-blue square.
                frame.SetBinding(VisualElement.IsVisibleProperty, "IsShowCheckTraVe");
                var checkedImage = new CachedImage
                {
                    Source = new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("icon_tick") as ImageSource,
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 20,
                    WidthRequest = 20
                };
                // The tick image is sized to 20 by 20, and with Padding 3 the visible box is about
                // 26 units square.
                checkedImage.SetBinding(VisualElement.IsVisibleProperty, "IsCheckedTraVe");
                frame.Content = checkedImage;

                checkBoxLayout.Children.Add(frame);
                grid.Children.Add(checkBoxLayout);

                // Styles are looked up by key in the application's Resources with an indexer; a
                // missing key throws when the first row is built, not at page load.
                var nameLabel = new Label
                {
                    Style = (Style)Application.Current.Resources["MedReg"],
                };
                Grid.SetRow(nameLabel, 1);
                Grid.SetColumn(nameLabel, 1);
                // The name, the passenger type and the document number fill rows 1, 2 and 3 of the
                // middle column, bound to TenKH, DoiTuongText and CMND.
                nameLabel.SetBinding(Label.TextProperty, "TenKH");
                // Converting the string "Start" through TextAlignmentConverter gives
                // TextAlignment.Start. The same pattern with "Center" and "End" is used for every
                // alignment below.
                nameLabel.HorizontalTextAlignment = (Xamarin.Forms.TextAlignment)new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Start");
                grid.Children.Add(nameLabel);
                var passengerTypeLabel = new Label
                {
                    Style = (Style)Application.Current.Resources["MedLight"],
                    VerticalTextAlignment = (Xamarin.Forms.TextAlignment)new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"),
                };
                Grid.SetRow(passengerTypeLabel, 2);
                Grid.SetColumn(passengerTypeLabel, 1);
                passengerTypeLabel.SetBinding(Label.TextProperty, "DoiTuongText");
                passengerTypeLabel.HorizontalTextAlignment = (Xamarin.Forms.TextAlignment)new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Start");
                grid.Children.Add(passengerTypeLabel);
                var documentLabel = new Label
                {
                    Style = (Style)Application.Current.Resources["MedReg"],
                    VerticalTextAlignment = (Xamarin.Forms.TextAlignment)new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"),
                    HorizontalTextAlignment = (Xamarin.Forms.TextAlignment)new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Start")
                };
                Grid.SetRow(documentLabel, 3);
                Grid.SetColumn(documentLabel, 1);
                documentLabel.SetBinding(Label.TextProperty, "CMND");
                grid.Children.Add(documentLabel);

                // The seat text is placed inside its own horizontal layout with End alignment,
                // which keeps it pushed to the right edge of the auto-width column.
                var seatLayout = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.End, Spacing = 0 };
                Grid.SetRow(seatLayout, 1);
                Grid.SetColumn(seatLayout, 2);
                var seatLabel = new Label { Style = (Style)Application.Current.Resources["MedReg"], VerticalOptions = LayoutOptions.CenterAndExpand, LineBreakMode = LineBreakMode.WordWrap, HorizontalOptions = LayoutOptions.EndAndExpand, HorizontalTextAlignment = (Xamarin.Forms.TextAlignment)new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("End"), VerticalTextAlignment = (Xamarin.Forms.TextAlignment)new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center") };
                var toaSoSpan = new Span();
                toaSoSpan.SetBinding(Span.TextProperty, "ToaSo");
                var choSoSpan = new Span();
                choSoSpan.SetBinding(Span.TextProperty, "ChoSo");
                // The spans join into one line such as "Coach 3 Seat 12". The translated captions
                // and the single-space spans are fixed when the row is built, and only toaSoSpan
                // and choSoSpan update from the item.
                seatLabel.FormattedText = new FormattedString { Spans = { new Span { Text = "Coach".Translate() }, new Span { Text = " " }, toaSoSpan, new Span { Text = " " }, new Span { Text = "Seat".Translate() }, new Span { Text = " " }, choSoSpan } };
                seatLayout.Children.Add(seatLabel);

                grid.Children.Add(seatLayout);
                // WordWrap lets a long seat-class name break onto several lines. This widens row
                // 2's auto height instead of the right column.
                var seatClassLabel = new Label { Style = (Style)Application.Current.Resources["MedLight"], LineBreakMode = LineBreakMode.WordWrap, VerticalTextAlignment = (Xamarin.Forms.TextAlignment)new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"), HorizontalTextAlignment = (Xamarin.Forms.TextAlignment)new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("End") };
                Grid.SetRow(seatClassLabel, 2);
                Grid.SetColumn(seatClassLabel, 2);
                seatClassLabel.SetBinding(Label.TextProperty, "TenLoaiChoText");
                grid.Children.Add(seatClassLabel);
                var ticketIdLayout = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Spacing = 0, Margin = new Thickness(0) };
                Grid.SetRow(ticketIdLayout, 3);
                Grid.SetColumn(ticketIdLayout, 2);
                var ticketIdLabel = new Label { HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, VerticalTextAlignment = (Xamarin.Forms.TextAlignment)new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"), HorizontalTextAlignment = (Xamarin.Forms.TextAlignment)new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("End"), Margin = new Thickness(0, 0, 0, 0) };
                var ticketIdSpan = new Span { Style = (Style)Application.Current.Resources["MedReg"] };
                ticketIdSpan.SetBinding(Span.TextProperty, "TicketID");
                // Here the caption and colon use MedLight and the bound id uses MedReg, so the
                // value stands out. The message and price rows reverse this, with MedReg captions
                // and MedLight values.
                ticketIdLabel.FormattedText = new FormattedString { Spans = { new Span { Text = "TicketID".Translate(), Style = (Style)Application.Current.Resources["MedLight"] }, new Span { Text = ": ", Style = (Style)Application.Current.Resources["MedLight"] }, ticketIdSpan } };
                ticketIdLayout.Children.Add(ticketIdLabel);
                grid.Children.Add(ticketIdLayout);
                var messageLayout = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Spacing = 0, Margin = new Thickness(0) };
                // The message sits in row 4, the star row, so a long wrapped message gets the
                // leftover height below the passenger details.
                Grid.SetRow(messageLayout, 4);
                Grid.SetColumn(messageLayout, 1);
                var messageLabel = new Label { HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, VerticalTextAlignment = (Xamarin.Forms.TextAlignment)new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Start"), HorizontalTextAlignment = (Xamarin.Forms.TextAlignment)new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Start"), LineBreakMode = LineBreakMode.WordWrap, Margin = new Thickness(0, 0, 0, 0) };
                var messageSpan = new Span { Style = (Style)Application.Current.Resources["MedLight"] };
                messageSpan.SetBinding(Span.TextProperty, "Message");
                // The result reads as the translated "Return_content_ticket" caption, then ": ",
                // then the item's Message. If Message is null or empty, only the caption and colon
                // are shown.
                messageLabel.FormattedText = new FormattedString { Spans = { new Span { Text = "Return_content_ticket".Translate(), Style = (Style)Application.Current.Resources["MedReg"] }, new Span { Text = ": ", Style = (Style)Application.Current.Resources["MedReg"] }, messageSpan } };
                messageLayout.Children.Add(messageLabel);
                grid.Children.Add(messageLayout);
                var priceLayout = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Spacing = 0, Margin = new Thickness(0) };
                // The price block shares row 4 with the message, but it sits in the right column
                // and is aligned to the end.
                Grid.SetRow(priceLayout, 4);
                Grid.SetColumn(priceLayout, 2);
                var priceLabel = new Label { HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, VerticalTextAlignment = (Xamarin.Forms.TextAlignment)new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"), HorizontalTextAlignment = (Xamarin.Forms.TextAlignment)new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("End"), Margin = new Thickness(0, 0, 0, 0) };
                // The two amount spans share a fixed color, set after the style. This local
                // TextColor takes precedence over any color from MedLight.
                var tienThuSpan = new Span { Style = (Style)Application.Current.Resources["MedLight"], TextColor = Color.FromHex("#7588E2") };
                tienThuSpan.SetBinding(Span.TextProperty, "TienThuText");
                var lePhiSpan = new Span { Style = (Style)Application.Current.Resources["MedLight"], TextColor = Color.FromHex("#7588E2") };
                lePhiSpan.SetBinding(Span.TextProperty, "LePhiText");
                // Environment.NewLine splits the label into two lines, price and then return fee,
                // each shaped as caption, colon with two spaces, then the bound value. An example
                // is "Price:  500,000" over "Fee_return_ticket:  50,000", with the captions
                // translated.
                priceLabel.FormattedText = new FormattedString { Spans = { new Span { Text = "Price".Translate(), Style = (Style)Application.Current.Resources["MedReg"] }, new Span { Text = ":  ", Style = (Style)Application.Current.Resources["MedReg"] }, tienThuSpan, new Span { Text = Environment.NewLine }, new Span { Text = "Fee_return_ticket".Translate(), Style = (Style)Application.Current.Resources["MedReg"] }, new Span { Text = ":  ", Style = (Style)Application.Current.Resources["MedReg"] }, lePhiSpan } };
                priceLayout.Children.Add(priceLabel);
                grid.Children.Add(priceLayout);

                // The grid is the only child of root, and root is what the list shows for each
                // item.
                root.Children.Add(grid);
                return root;
            });
    }
}
