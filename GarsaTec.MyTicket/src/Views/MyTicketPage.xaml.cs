/*
 * Builds in code the views of a page that lists a user's bookings. Each booking card shows its
 * codes, its payment deadline or expired notice, its legs and its action buttons, and each leg
 * repeats a ticket row template over that leg's ticket list. Captions and commands come from the
 * page view model through bindings whose source is cov, while data fields bind to the card's
 * booking, the leg or the ticket. Every tap and button passes its own binding context as the
 * command parameter. The three Load methods return the same card, and the ListView handlers clear
 * any selection so rows act only through their taps.
 */
using System;
using FFImageLoading.Forms;
using Infra.Common.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GarsaTec.MyTicket.Helpers;
using GarsaTec.MyTicket.ViewModels;

namespace GarsaTec.MyTicket.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyTicketPage : ChildContentPage
    {
        /// <summary>
        /// The page itself, set by InitializeComponent. Row and card bindings use it as their
        /// source to read the page view model's captions and commands.
        /// </summary>
        private MyTicketPage cov;

        public MyTicketPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clearing SelectedItem stops the tapped row staying highlighted, and setting
        /// SelectionMode to None stops the list selecting at all after the first tap; from then on,
        /// rows act only through their tap gestures.
        /// </summary>
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }

        /// <summary>
        /// Repeats the ItemTapped handler so a selection made any other way is also cleared.
        /// Setting SelectedItem to null raises ItemSelected again, but that second call only
        /// assigns values already in place.
        /// </summary>
        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }

        /// <summary>
        /// Looks the key up in the page's own resources first, then in the application's, so a key
        /// defined in both resolves to the page's value. Returns null when neither has it, which
        /// the (Style) casts below accept, leaving the label on its default style. The lookup runs
        /// once per created row, so a later change to the resource does not reach rows already
        /// built, unlike the SetDynamicResource calls in the booking card.
        /// </summary>
        private object FindResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        /// <summary>
        /// Row template for one ticket in a leg's DanhSachVe list. The factory lambda runs once per
        /// ticket, so every row gets fresh views and its own resource lookups, and its bindings
        /// capture whatever cov holds at that moment.
        /// </summary>
        private DataTemplate CreateTicketItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var root = new StackLayout
                {
                    Margin = new Thickness(0),
                    Spacing = 0
                };

                var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                // The command is a page view model property reached through cov, while the
                // parameter "." is the row's own binding context, the ticket, so one command
                // serves every row.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.TapVeDienTuCommand", source: cov));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                root.GestureRecognizers.Add(tapGesture);

                var grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, 5)
                };
                // Row 0 is one unit tall and holds the separator, rows 1 to 3 size to their text,
                // and row 4 holds refundLabel. Column 0 is a fixed 40-unit icon strip, column 1
                // takes the remaining width, and column 2 sizes to the seat and price text.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                // Because it spans all three columns inside the one-unit row 0, this box is
                // limited to that height and draws a thin light-grey line across the top of each
                // row.
                var separator = new BoxView
                {
                    Color = Color.FromRgb(240, 240, 240),
                    WidthRequest = 1,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(separator, 0);
                Grid.SetColumn(separator, 0);
                Grid.SetColumnSpan(separator, 3);
                grid.Children.Add(separator);

                var iconImage = new CachedImage
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(5, 5, 5, 5),
                    Aspect = Aspect.AspectFill
                };
                // The icon spans rows 1 to 3, beside the three text lines, and AspectFill crops it
                // to fill the 40-unit column, less its 5-unit margins.
                iconImage.SetBinding(CachedImage.SourceProperty, new Binding("Icon"));
                Grid.SetRow(iconImage, 1);
                Grid.SetColumn(iconImage, 0);
                Grid.SetRowSpan(iconImage, 3);
                grid.Children.Add(iconImage);

                var nameLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Start,
                    Style = (Style)FindResource("MedReg")
                };
                Grid.SetRow(nameLabel, 1);
                Grid.SetColumn(nameLabel, 1);
                nameLabel.SetBinding(Label.TextProperty, new Binding("HoTen"));
                grid.Children.Add(nameLabel);

                var passengerTypeLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Start,
                    Style = (Style)FindResource("MedLight"),
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(passengerTypeLabel, 2);
                Grid.SetColumn(passengerTypeLabel, 1);
                passengerTypeLabel.SetBinding(Label.TextProperty, new Binding("DoiTuongText"));
                grid.Children.Add(passengerTypeLabel);

                var documentLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Style = (Style)FindResource("MedReg")
                };
                Grid.SetRow(documentLabel, 3);
                Grid.SetColumn(documentLabel, 1);
                documentLabel.SetBinding(Label.TextProperty, new Binding("GiayTo"));
                grid.Children.Add(documentLabel);

                // Row 1, column 2 holds the seat text and the download status group side by side.
                var seatStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.End,
                    Spacing = 0
                };
                Grid.SetRow(seatStack, 1);
                Grid.SetColumn(seatStack, 2);

                var seatLabel = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.WordWrap,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalTextAlignment = TextAlignment.Center,
                    Style = (Style)FindResource("MedReg")
                };
                // Builds "caption number caption number" from two page captions and the ticket's
                // ToaSo and ChoSo, joined by single spaces; with captions A and B, ToaSo 3 and
                // ChoSo 12, the label reads "A 3 B 12".
                var seatText = new FormattedString();
                var carriageCaptionSpan = new Span();
                carriageCaptionSpan.SetBinding(Span.TextProperty, new Binding("BindingContext.ToaXeText", source: cov));
                seatText.Spans.Add(carriageCaptionSpan);
                seatText.Spans.Add(new Span { Text = " " });
                var carriageSpan = new Span();
                carriageSpan.SetBinding(Span.TextProperty, new Binding("ToaSo"));
                seatText.Spans.Add(carriageSpan);
                seatText.Spans.Add(new Span { Text = " " });
                var seatCaptionSpan = new Span();
                seatCaptionSpan.SetBinding(Span.TextProperty, new Binding("BindingContext.ChoSoText", source: cov));
                seatText.Spans.Add(seatCaptionSpan);
                seatText.Spans.Add(new Span { Text = " " });
                var seatSpan = new Span();
                seatSpan.SetBinding(Span.TextProperty, new Binding("ChoSo"));
                seatText.Spans.Add(seatSpan);
                seatLabel.FormattedText = seatText;
                seatStack.Children.Add(seatLabel);

                var ticketIconStack = new StackLayout
                {
                    Spacing = 0,
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(2, 0, 0, 0)
                };
                // When IsShowIconTicket is false, the whole status group is hidden, whatever the
                // flags of its children say.
                ticketIconStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShowIconTicket"));

                ticketIconStack.Children.Add(new Label
                {
                    Style = (Style)FindResource("MedReg"),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.End,
                    Text = " / "
                });

                // downloadedLabel and notDownloadedLabel show the same TaiVeText and differ only
                // in colour. IsDownloadedPDF and IsNotDownloadedPDF pick which of them is visible;
                // if both flags have the same value, both labels or neither are shown.
                var downloadedLabel = new Label
                {
                    Style = (Style)FindResource("MedReg"),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.End,
                    TextColor = Color.FromRgb(25, 147, 217)
                };
                downloadedLabel.SetBinding(Label.TextProperty, new Binding("TaiVeText"));
                downloadedLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDownloadedPDF"));
                ticketIconStack.Children.Add(downloadedLabel);

                var notDownloadedLabel = new Label
                {
                    Style = (Style)FindResource("MedReg"),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.End,
                    TextColor = Color.Red
                };
                notDownloadedLabel.SetBinding(Label.TextProperty, new Binding("TaiVeText"));
                notDownloadedLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNotDownloadedPDF"));
                ticketIconStack.Children.Add(notDownloadedLabel);

                // The glyph relies on the FontAwesomeSolid family set just below to display as an
                // icon. It is visible together with notDownloadedLabel.
                var downloadIconLabel = new Label
                {
                    Text = "\uF56D",
                    Margin = new Thickness(3, 0, 0, 0),
                    FontSize = 18,
                    TextColor = Color.FromRgb(25, 147, 217),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                // The resource is a per-platform value, not a string, so it is applied as a
                // dynamic resource, which converts it.
                downloadIconLabel.SetDynamicResource(Label.FontFamilyProperty, "FontAwesomeSolid");
                downloadIconLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNotDownloadedPDF"));
                ticketIconStack.Children.Add(downloadIconLabel);

                // ticket_menu appears together with downloadedLabel, since both bind to
                // IsDownloadedPDF.
                var ticketMenuImage = new CachedImage
                {
                    Source = "ticket_menu",
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 16,
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(3, 0, 0, 0)
                };
                ticketMenuImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDownloadedPDF"));
                ticketIconStack.Children.Add(ticketMenuImage);

                // The ic_startup image follows its own flag, IsShowProgressBar, which is separate
                // from the download flags, so it can appear next to either state.
                var progressImage = new CachedImage
                {
                    Source = "ic_startup",
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 16,
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(3, 0, 0, 0)
                };
                progressImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShowProgressBar"));
                ticketIconStack.Children.Add(progressImage);

                seatStack.Children.Add(ticketIconStack);
                grid.Children.Add(seatStack);

                // Row 2, column 2 sits opposite DoiTuongText and shows TenLoaiChoText
                // right-aligned.
                var seatClassLabel = new Label
                {
                    Style = (Style)FindResource("MedLight"),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.End
                };
                Grid.SetRow(seatClassLabel, 2);
                Grid.SetColumn(seatClassLabel, 2);
                seatClassLabel.SetBinding(Label.TextProperty, new Binding("TenLoaiChoText"));
                grid.Children.Add(seatClassLabel);

                var priceStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0,
                    Margin = new Thickness(0)
                };
                Grid.SetRow(priceStack, 3);
                Grid.SetColumn(priceStack, 2);

                var priceLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.End,
                    Margin = new Thickness(0, 0, 0, 0)
                };
                // Reads "list price, two spaces, amount paid": GiaVeText is struck through and
                // TienThuText is drawn in its own colour. For example, values 500 and 450 show as
                // a struck 500 followed by 450.
                var priceText = new FormattedString();
                var listPriceSpan = new Span { TextDecorations = TextDecorations.Strikethrough };
                listPriceSpan.SetBinding(Span.TextProperty, new Binding("GiaVeText"));
                priceText.Spans.Add(listPriceSpan);
                priceText.Spans.Add(new Span { Text = "  " });
                var paidSpan = new Span { TextColor = Color.FromRgb(117, 136, 226) };
                paidSpan.SetBinding(Span.TextProperty, new Binding("TienThuText"));
                priceText.Spans.Add(paidSpan);
                priceLabel.FormattedText = priceText;
                priceStack.Children.Add(priceLabel);
                grid.Children.Add(priceStack);

                var refundLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.End,
                    Style = (Style)FindResource("MedReg"),
                    TextColor = Color.Red
                };
                // refundLabel spans columns 1 and 2 of row 4, so the notice can use the whole
                // width to the right of the icon. It is shown only when the ticket's
                // IsShowMesageTraVe is true, and its text is a page caption read through cov.
                Grid.SetRow(refundLabel, 4);
                Grid.SetColumn(refundLabel, 1);
                Grid.SetColumnSpan(refundLabel, 2);
                refundLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShowMesageTraVe"));
                refundLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.VeDaTraLaiText", source: cov));
                grid.Children.Add(refundLabel);

                // The grid sits inside root, which carries the tap gesture, so a tap anywhere in
                // the row, including the grid's vertical margins, reaches TapVeDienTuCommand.
                root.Children.Add(grid);
                return root;
            });
        }

        /// <summary>
        /// The booking card of the "all tickets" list.
        /// </summary>
        private object LoadBookingTemplate()
        {
            // Builds a new card on each call; all three Load methods go through CreateBookingCard
            // and yield identical cards.
            return CreateBookingCard();
        }

        /// <summary>
        /// The booking card of the "unpaid" list.
        /// </summary>
        private object LoadBookingChuaTTTemplate()
        {
            return CreateBookingCard();
        }

        /// <summary>
        /// The booking card of the "not yet travelled" list.
        /// </summary>
        private object LoadBookingChuaDiTemplate()
        {
            return CreateBookingCard();
        }

        /// <summary>
        /// Builds one booking card: the booking and payment codes, the payment deadline or the
        /// expired notice, both legs with their tickets, and the card's actions. The captions and
        /// commands are read from the page view model through cov; each command gets the booking.
        /// </summary>
        private Cell CreateBookingCard()
        {
            // This blue is shared by the menu glyph and the download button.
            var blue = Color.FromRgb(47, 164, 231);

            var card = new StackLayout
            {
                Margin = new Thickness(5, 5, 5, 0),
                Padding = new Thickness(10, 5),
                Spacing = 2,
                BackgroundColor = Color.White
            };

            // Booking code and the menu icon
            var header = new Grid { ColumnSpacing = 0 };
            // Column 0 holds the booking code and column 1 is a fixed 40-unit cell for the menu
            // glyph; ColumnSpacing 0 keeps the two flush against each other.
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            var bookingCodeLabel = new Label { VerticalTextAlignment = TextAlignment.Center };
            // Card labels take their styles as dynamic resources, so a style redefined later also
            // updates cards already built, unlike the one-time FindResource lookups in the ticket
            // rows.
            bookingCodeLabel.SetDynamicResource(Label.StyleProperty, "MedBold");
            var bookingCodeText = new FormattedString();
            // The caption comes from the page view model through cov. cov is read now, while the
            // card is being built, so the binding keeps whatever cov held at that moment.
            bookingCodeText.Spans.Add(CreateSpan(new Binding("BindingContext.MaDatChoText", source: cov)));
            bookingCodeText.Spans.Add(new Span { Text = ": " });
            // This is a nested path: if BookingPerson is null, the binding yields no value and
            // this span stays empty.
            bookingCodeText.Spans.Add(CreateSpan(new Binding("BookingPerson.BookingCode")));
            bookingCodeLabel.FormattedText = bookingCodeText;
            header.Children.Add(bookingCodeLabel, 0, 0);
            var menuLabel = new Label
            {
                Text = "\uF142",
                FontSize = 20,
                TextColor = blue,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            menuLabel.SetDynamicResource(Label.FontFamilyProperty, "FontAwesomeSolid");
            // Tapping the glyph runs TapMenuBookingCommand with the card's booking as its
            // parameter.
            menuLabel.GestureRecognizers.Add(CreateBookingTap("TapMenuBookingCommand"));
            header.Children.Add(menuLabel, 1, 0);
            card.Children.Add(header);

            var paymentCodeLabel = new Label();
            paymentCodeLabel.SetDynamicResource(Label.StyleProperty, "MedReg");
            var paymentCodeText = new FormattedString();
            paymentCodeText.Spans.Add(CreateSpan(new Binding("BindingContext.MaThanhToanText", source: cov)));
            paymentCodeText.Spans.Add(new Span { Text = ": " });
            paymentCodeText.Spans.Add(CreateSpan(new Binding("PaymentId")));
            paymentCodeLabel.FormattedText = paymentCodeText;
            card.Children.Add(paymentCodeLabel);

            // An unpaid booking shows its deadline until it passes, then the expired notice.
            var deadlineLabel = new Label { TextColor = Color.Red };
            deadlineLabel.SetDynamicResource(Label.StyleProperty, "MedReg");
            var deadlineText = new FormattedString();
            deadlineText.Spans.Add(CreateSpan(new Binding("BindingContext.ThanhToanTruocThoiHanText", source: cov)));
            deadlineText.Spans.Add(new Span { Text = " " });
            // ThoiHanGiuVe is shown as hour:minute followed by day/month/year, with two-digit
            // fields and a four-digit year.
            deadlineText.Spans.Add(CreateSpan(new Binding("ThoiHanGiuVe", stringFormat: "{0:HH:mm dd/MM/yyyy}")));
            deadlineLabel.FormattedText = deadlineText;
            // The same IsShowThanhToan flag also controls the pay button, so the deadline and the
            // pay action appear and disappear together.
            deadlineLabel.SetBinding(IsVisibleProperty, "IsShowThanhToan");
            card.Children.Add(deadlineLabel);

            var expiredLabel = new Label { TextColor = Color.Red };
            expiredLabel.SetDynamicResource(Label.StyleProperty, "MedReg");
            expiredLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.HetThoiHanThanhToanText", source: cov));
            // IsShowHetHanThanhToan is a flag separate from IsShowThanhToan; the booking's values
            // alone decide which notice is visible.
            expiredLabel.SetBinding(IsVisibleProperty, "IsShowHetHanThanhToan");
            card.Children.Add(expiredLabel);

            // Each call rebinds its leg to the named property of the booking, so the same layout
            // is built twice over different data.
            card.Children.Add(CreateLeg("VeChieuDi"));
            card.Children.Add(CreateLeg("VeChieuVe"));

            // Actions
            var actions = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End,
                Spacing = 5
            };
            // The delete button has no visibility binding and appears on every card, while the
            // download and pay buttons follow the booking's flags.
            var deleteButton = CreateBookingButton("XoaMaDatChoText", "ChonXoaBookingCommand", Color.Gray);
            actions.Children.Add(deleteButton);
            var downloadButton = CreateBookingButton("TaiTatCaVeText", "ChonTaiVeCommand", blue);
            downloadButton.SetBinding(IsVisibleProperty, "IsShowTaiVe");
            actions.Children.Add(downloadButton);
            var payButton = CreateBookingButton("ThanhToanText", "ChonThanhToanCommand", Color.Orange);
            payButton.SetBinding(IsVisibleProperty, "IsShowThanhToan");
            actions.Children.Add(payButton);
            card.Children.Add(actions);

            // ViewCell is the cell type that can host an arbitrary view, so the whole card becomes
            // one list cell.
            return new ViewCell { View = card };
        }

        /// <summary>
        /// One leg of the booking (legPath is VeChieuDi or VeChieuVe): its direction, train,
        /// stations and departure, then its tickets. A one-way booking hides the return leg.
        /// </summary>
        private View CreateLeg(string legPath)
        {
            var leg = new StackLayout { Spacing = 0, Margin = new Thickness(0, 5, 0, 0) };
            // Binding BindingContext to legPath makes every binding below relative to that leg
            // rather than to the booking; ChieuDiText, for example, is read from the leg.
            leg.SetBinding(BindingContextProperty, legPath);
            // The "." binding reads the leg object itself through IsNotNullConverter, so a booking
            // without that leg collapses the whole block, including its ticket list.
            leg.SetBinding(IsVisibleProperty, new Binding(".", converter: new IsNotNullConverter()));

            var trainLabel = new Label { TextColor = Color.FromRgb(47, 164, 231) };
            trainLabel.SetDynamicResource(Label.StyleProperty, "MedBold");
            var trainText = new FormattedString();
            trainText.Spans.Add(CreateSpan(new Binding("ChieuDiText")));
            trainText.Spans.Add(new Span { Text = ": " });
            trainText.Spans.Add(CreateSpan(new Binding("MacTau")));
            trainLabel.FormattedText = trainText;
            leg.Children.Add(trainLabel);

            var stationLabel = new Label();
            stationLabel.SetDynamicResource(Label.StyleProperty, "MedReg");
            var stationText = new FormattedString();
            stationText.Spans.Add(CreateSpan(new Binding("TenGaDi")));
            stationText.Spans.Add(new Span { Text = " - " });
            stationText.Spans.Add(CreateSpan(new Binding("TenGaDen")));
            stationLabel.FormattedText = stationText;
            leg.Children.Add(stationLabel);

            var departureLabel = new Label();
            departureLabel.SetDynamicResource(Label.StyleProperty, "MedLight");
            var departureText = new FormattedString();
            departureText.Spans.Add(CreateSpan(new Binding("DayofWeekText")));
            departureText.Spans.Add(new Span { Text = " " });
            // NgayDi is formatted as day/month/year, so the line reads the weekday text, then the
            // date, then GioDi, separated by single spaces.
            departureText.Spans.Add(CreateSpan(new Binding("NgayDi", stringFormat: "{0:dd/MM/yyyy}")));
            departureText.Spans.Add(new Span { Text = " " });
            departureText.Spans.Add(CreateSpan(new Binding("GioDi")));
            departureLabel.FormattedText = departureText;
            leg.Children.Add(departureLabel);

            var tickets = new StackLayout { Spacing = 0 };
            // Each leg gets its own template instance. Every ticket in DanhSachVe becomes a row
            // built by CreateTicketItemTemplate, with the ticket as its context, while the
            // cov-bound parts of the row still reach the page view model.
            BindableLayout.SetItemTemplate(tickets, CreateTicketItemTemplate());
            tickets.SetBinding(BindableLayout.ItemsSourceProperty, "DanhSachVe");
            leg.Children.Add(tickets);
            return leg;
        }

        /// <summary>
        /// Wraps a binding in a span so that a FormattedString can mix bound values with literal
        /// separators.
        /// </summary>
        private static Span CreateSpan(Binding binding)
        {
            var span = new Span();
            span.SetBinding(Span.TextProperty, binding);
            return span;
        }

        /// <summary>
        /// A tap that runs the page view model's command with the card's booking.
        /// </summary>
        private TapGestureRecognizer CreateBookingTap(string commandName)
        {
            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // The command is looked up by name on the page view model through cov. The parameter
            // "." resolves to the card's booking, because the recognizer inherits the context of
            // the view it is attached to.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext." + commandName, source: cov));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            return tap;
        }

        /// <summary>
        /// Both the text and the command are page view model properties named by the arguments and
        /// read through cov; the parameter is the booking, inherited as the button's context.
        /// HeightRequest 36 and the 10-unit side padding give the three buttons a uniform height.
        /// </summary>
        private Button CreateBookingButton(string textName, string commandName, Color backgroundColor)
        {
            var button = new Button
            {
                TextColor = Color.White,
                BackgroundColor = backgroundColor,
                HeightRequest = 36,
                Padding = new Thickness(10, 0)
            };
            button.SetBinding(Button.TextProperty, new Binding("BindingContext." + textName, source: cov));
            button.SetBinding(Button.CommandProperty, new Binding("BindingContext." + commandName, source: cov));
            button.SetBinding(Button.CommandParameterProperty, new Binding("."));
            return button;
        }
    }
}
