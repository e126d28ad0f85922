using System;
using FFImageLoading.Forms;
using Infra.Common.Form.Helpers;
using Xamarin.Forms;

namespace GarsaTec.MyTicket.Views
{
    public partial class ThongTinTraVePage : Infra.Common.Views.ChildContentPage
    {
        /// <summary>
        /// Builds the row template for the refund list. The delegate runs once per realized row, so
        /// every view and span below is created fresh for each item and binds against that item's
        /// BindingContext.
        /// </summary>
        DataTemplate LoadDataTemplate() =>
            new DataTemplate(() =>
            {
                var tap1 = new TapGestureRecognizer() { NumberOfTapsRequired = 1 };
                // The row's own BindingContext is the item, so the command is looked up on the
                // page-level list control's BindingContext instead; dropping the source would make
                // the binding search the item for ItemSelectedCommand.
                tap1.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ItemSelectedCommand", source: cov));
                // Binding "." passes the whole row item as the command parameter rather than one
                // of its properties.
                tap1.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                var stack1 = new StackLayout { Margin = new Thickness(0), Spacing = 0, GestureRecognizers = { tap1 } };
                var grid2 = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(0, 5), ColumnSpacing = 0 };
                // Row 0 is a 1-unit band that holds only the separator line, so it must stay first
                // for the line to sit at the top of each row.
                grid2.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) });
                grid2.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid2.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid2.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The star row takes whatever height is left after the three auto rows, which lets
                // the note and price text in row 4 grow downward.
                grid2.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                // Column 0 is a fixed 50-unit gutter for the tick box, keeping the name column
                // aligned whether or not the box is shown.
                grid2.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) });
                grid2.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid2.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                var box1 = new BoxView { Color = (Color)new ColorTypeConverter().ConvertFromInvariantString("#F0F0F0"), WidthRequest = 1, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand };
                Grid.SetRow(box1, 0);
                Grid.SetColumn(box1, 0);
                // Spanning all three columns makes the separator run the full row width.
                Grid.SetColumnSpan(box1, 3);
                grid2.Children.Add(box1);
                var stack2 = new StackLayout { Spacing = 0, Margin = new Thickness(0), HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Horizontal };
                Grid.SetRow(stack2, 1);
                Grid.SetColumn(stack2, 0);
                // Rows 1 to 4 are the four rows below the separator, so the tick box can centre
                // against the whole text block.
                Grid.SetRowSpan(stack2, 4);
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
                // These row and column values are ignored because the frame sits inside stack2,
                // not directly in grid2.
                Grid.SetRow(frame, 0);
                Grid.SetColumn(frame, 0);

                // When IsShowCheckTraVe is false the whole tick box is hidden, but column 0 keeps
                // its 50-unit width, so the text columns do not shift.
                frame.SetBinding(VisualElement.IsVisibleProperty, "IsShowCheckTraVe");
                var checkedImage = new CachedImage
                {
                    Source = new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("icon_tick") as ImageSource,
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 20,
                    WidthRequest = 20
                };
                // The frame stays visible while the tick image toggles, so an unchecked item still
                // shows an empty box.
                checkedImage.SetBinding(VisualElement.IsVisibleProperty, "IsCheckedTraVe");
                frame.Content = checkedImage;

                stack2.Children.Add(frame);
                grid2.Children.Add(stack2);

                // Styles are looked up by key in the application's Resources with an indexer; a
                // missing key throws when the first row is built, not at page load.
                var label2 = new Label
                {
                    Style = (Style)Application.Current.Resources["MedReg"],
                };
                Grid.SetRow(label2, 1);
                Grid.SetColumn(label2, 1);
                label2.SetBinding(Label.TextProperty, "TenKH");
                label2.HorizontalTextAlignment = (Xamarin.Forms.TextAlignment)new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Start");
                grid2.Children.Add(label2);
                var label3 = new Label
                {
                    Style = (Style)Application.Current.Resources["MedLight"],
                    VerticalTextAlignment = (Xamarin.Forms.TextAlignment)new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"),
                };
                Grid.SetRow(label3, 2);
                Grid.SetColumn(label3, 1);
                label3.SetBinding(Label.TextProperty, "DoiTuongText");
                label3.HorizontalTextAlignment = (Xamarin.Forms.TextAlignment)new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Start");
                grid2.Children.Add(label3);
                var label4 = new Label
                {
                    Style = (Style)Application.Current.Resources["MedReg"],
                    VerticalTextAlignment = (Xamarin.Forms.TextAlignment)new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"),
                    HorizontalTextAlignment = (Xamarin.Forms.TextAlignment)new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Start")
                };
                Grid.SetRow(label4, 3);
                Grid.SetColumn(label4, 1);
                label4.SetBinding(Label.TextProperty, "CMND");
                grid2.Children.Add(label4);

                var stack3 = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.End, Spacing = 0 };
                Grid.SetRow(stack3, 1);
                Grid.SetColumn(stack3, 2);
                var label5 = new Label { Style = (Style)Application.Current.Resources["MedReg"], VerticalOptions = LayoutOptions.CenterAndExpand, LineBreakMode = LineBreakMode.WordWrap, HorizontalOptions = LayoutOptions.EndAndExpand, HorizontalTextAlignment = (Xamarin.Forms.TextAlignment)new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("End"), VerticalTextAlignment = (Xamarin.Forms.TextAlignment)new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center") };
                var toaSoSpan = new Span();
                toaSoSpan.SetBinding(Span.TextProperty, "ToaSo");
                var choSoSpan = new Span();
                choSoSpan.SetBinding(Span.TextProperty, "ChoSo");
                // The "Coach" and "Seat" words are translated once, when the template is built, so
                // each row shows the text for the language in use at that time; only the coach and
                // seat numbers are bound.
                label5.FormattedText = new FormattedString { Spans = { new Span { Text = "Coach".Translate() }, new Span { Text = " " }, toaSoSpan, new Span { Text = " " }, new Span { Text = "Seat".Translate() }, new Span { Text = " " }, choSoSpan } };
                stack3.Children.Add(label5);

                grid2.Children.Add(stack3);
                var label9 = new Label { Style = (Style)Application.Current.Resources["MedLight"], LineBreakMode = LineBreakMode.WordWrap, VerticalTextAlignment = (Xamarin.Forms.TextAlignment)new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"), HorizontalTextAlignment = (Xamarin.Forms.TextAlignment)new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("End") };
                Grid.SetRow(label9, 2);
                Grid.SetColumn(label9, 2);
                label9.SetBinding(Label.TextProperty, "TenLoaiChoText");
                grid2.Children.Add(label9);
                var stack4 = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Spacing = 0, Margin = new Thickness(0) };
                Grid.SetRow(stack4, 3);
                Grid.SetColumn(stack4, 2);
                var label6 = new Label { HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, VerticalTextAlignment = (Xamarin.Forms.TextAlignment)new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"), HorizontalTextAlignment = (Xamarin.Forms.TextAlignment)new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("End"), Margin = new Thickness(0, 0, 0, 0) };
                // Only the ID value uses the MedReg style, while its caption uses MedLight, so the
                // number stands out from the label.
                var ticketIdSpan = new Span { Style = (Style)Application.Current.Resources["MedReg"] };
                ticketIdSpan.SetBinding(Span.TextProperty, "TicketID");
                // A FormattedString keeps caption and value in one label, so they wrap together
                // instead of being laid out as two separate views.
                label6.FormattedText = new FormattedString { Spans = { new Span { Text = "TicketID".Translate(), Style = (Style)Application.Current.Resources["MedLight"] }, new Span { Text = ": ", Style = (Style)Application.Current.Resources["MedLight"] }, ticketIdSpan } };
                stack4.Children.Add(label6);
                grid2.Children.Add(stack4);
                var stack5 = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Spacing = 0, Margin = new Thickness(0) };
                // The refund note shares row 4 with the price block, so a long note and the two
                // price lines set the height of that star row between them.
                Grid.SetRow(stack5, 4);
                Grid.SetColumn(stack5, 1);
                var label7 = new Label { HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, VerticalTextAlignment = (Xamarin.Forms.TextAlignment)new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Start"), HorizontalTextAlignment = (Xamarin.Forms.TextAlignment)new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Start"), LineBreakMode = LineBreakMode.WordWrap, Margin = new Thickness(0, 0, 0, 0) };
                var messageSpan = new Span { Style = (Style)Application.Current.Resources["MedLight"] };
                messageSpan.SetBinding(Span.TextProperty, "Message");
                // Here the styles are the reverse of the ticket ID line: the caption is MedReg and
                // the bound note text is MedLight.
                label7.FormattedText = new FormattedString { Spans = { new Span { Text = "Return_content_ticket".Translate(), Style = (Style)Application.Current.Resources["MedReg"] }, new Span { Text = ": ", Style = (Style)Application.Current.Resources["MedReg"] }, messageSpan } };
                stack5.Children.Add(label7);
                grid2.Children.Add(stack5);
                var stack6 = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Spacing = 0, Margin = new Thickness(0) };
                Grid.SetRow(stack6, 4);
                Grid.SetColumn(stack6, 2);
                var label8 = new Label { HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, VerticalTextAlignment = (Xamarin.Forms.TextAlignment)new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"), HorizontalTextAlignment = (Xamarin.Forms.TextAlignment)new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("End"), Margin = new Thickness(0, 0, 0, 0) };
                var tienThuSpan = new Span { Style = (Style)Application.Current.Resources["MedLight"], TextColor = Color.FromHex("#7588E2") };
                tienThuSpan.SetBinding(Span.TextProperty, "TienThuText");
                var lePhiSpan = new Span { Style = (Style)Application.Current.Resources["MedLight"], TextColor = Color.FromHex("#7588E2") };
                lePhiSpan.SetBinding(Span.TextProperty, "LePhiText");
                // The NewLine span puts the fee on a second line inside the same label, so the
                // price and fee stay right-aligned as one block. For example, this gives "Price:
                // <TienThuText>" above "Fee_return_ticket:  <LePhiText>", each caption followed by
                // two spaces.
                label8.FormattedText = new FormattedString { Spans = { new Span { Text = "Price".Translate(), Style = (Style)Application.Current.Resources["MedReg"] }, new Span { Text = ":  ", Style = (Style)Application.Current.Resources["MedReg"] }, tienThuSpan, new Span { Text = Environment.NewLine }, new Span { Text = "Fee_return_ticket".Translate(), Style = (Style)Application.Current.Resources["MedReg"] }, new Span { Text = ":  ", Style = (Style)Application.Current.Resources["MedReg"] }, lePhiSpan } };
                stack6.Children.Add(label8);
                grid2.Children.Add(stack6);

                stack1.Children.Add(grid2);
                return stack1;
            });
    }
}
