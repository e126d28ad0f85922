/*
 * Builds, in code, the view for one ticket row of a list on MyTicketPage. LoadDataTemplate creates
 * a fresh control tree on each call and binds most values to the row's own item. A few captions
 * and the tap command come from the binding context of an element named "cov". FindReference looks
 * up that element and FindResource looks up styles and fonts. Both walk parentValues nearest
 * first, so that array must be set before LoadDataTemplate runs, or the first lookup's foreach
 * throws a NullReferenceException.
 */
namespace GarsaTec.MyTicket.Views
{
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;

    public partial class MyTicketPage : global::Infra.Common.Views.ChildContentPage
    {
        private sealed partial class PageTemplates
        {
            internal sealed partial class TicketItemTemplate
            {
                /// <summary>
                /// The elements around the row, nearest first, searched for names and resources.
                /// </summary>
                internal object[] parentValues;

                internal object LoadDataTemplate()
                {
                    // Looked up once per row and reused as the binding source for the tap command
                    // and three captions, so the same element feeds all of them. It is null when
                    // no scope in parentValues knows the name.
                    object cov = FindReference("cov");
                    // Shared by the downloaded-state label and the download glyph, so both show in
                    // the same blue.
                    Color linkColor = Color.FromRgb(25, 147, 217);

                    StackLayout root = new StackLayout
                    {
                        Margin = new Thickness(0),
                        Spacing = 0
                    };

                    // The recognizer sits on the root, so a tap anywhere on the row, not just on
                    // one label, raises the command.
                    TapGestureRecognizer tap = new TapGestureRecognizer
                    {
                        NumberOfTapsRequired = 1
                    };
                    // The command lives on the page-level binding context reached through "cov",
                    // not on the item, so one command serves every row.
                    tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.TapVeDienTuCommand", source: cov));
                    // The "." path passes the row's whole bound item as the parameter, which is
                    // how the shared command knows which ticket was tapped.
                    tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                    root.GestureRecognizers.Add(tap);

                    Grid grid = new Grid
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Margin = new Thickness(0, 5)
                    };
                    // Row 0 is exactly one unit tall and holds only the separator, which draws the
                    // thin line above each entry. Rows 1 to 4 size to their content.
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    // Column 0 is a fixed 40 units for the icon, column 1 takes the remaining
                    // width for text, and column 2 grows to fit the seat, class and price.
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                    // WidthRequest is 1, but FillAndExpand stretches it across all three spanned
                    // columns while the one-unit row caps its height, giving a full-width
                    // hairline.
                    BoxView separator = new BoxView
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

                    // AspectFill crops the image to fill its cell, which is 40 units wide minus
                    // the margin and as tall as rows 1 to 3 together.
                    global::FFImageLoading.Forms.CachedImage icon = new global::FFImageLoading.Forms.CachedImage
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Margin = new Thickness(5, 5, 5, 5),
                        Aspect = Aspect.AspectFill
                    };
                    icon.SetBinding(global::FFImageLoading.Forms.CachedImage.SourceProperty, new Binding("Icon"));
                    Grid.SetRow(icon, 1);
                    Grid.SetColumn(icon, 0);
                    // Spanning rows 1 to 3 keeps the icon beside the name, type and document lines
                    // and leaves row 4 free for the refund message.
                    Grid.SetRowSpan(icon, 3);
                    grid.Children.Add(icon);

                    // FindResource returns null when the key is found nowhere, and the cast then
                    // leaves Style unset rather than throwing. A resource of another type under
                    // this key would throw InvalidCastException here.
                    Label nameLabel = new Label
                    {
                        HorizontalTextAlignment = TextAlignment.Start,
                        Style = (Style)FindResource("MedReg")
                    };
                    nameLabel.SetBinding(Label.TextProperty, new Binding("HoTen"));
                    Grid.SetRow(nameLabel, 1);
                    Grid.SetColumn(nameLabel, 1);
                    grid.Children.Add(nameLabel);

                    Label passengerTypeLabel = new Label
                    {
                        HorizontalTextAlignment = TextAlignment.Start,
                        Style = (Style)FindResource("MedLight"),
                        VerticalTextAlignment = TextAlignment.Center
                    };
                    passengerTypeLabel.SetBinding(Label.TextProperty, new Binding("DoiTuongText"));
                    Grid.SetRow(passengerTypeLabel, 2);
                    Grid.SetColumn(passengerTypeLabel, 1);
                    grid.Children.Add(passengerTypeLabel);

                    Label documentLabel = new Label
                    {
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Start,
                        Style = (Style)FindResource("MedReg")
                    };
                    documentLabel.SetBinding(Label.TextProperty, new Binding("GiayTo"));
                    Grid.SetRow(documentLabel, 3);
                    Grid.SetColumn(documentLabel, 1);
                    grid.Children.Add(documentLabel);

                    // Holds the seat text and, after it, the ticket status group, so both share
                    // row 1, column 2, right-aligned.
                    StackLayout seatLayout = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.End,
                        Spacing = 0
                    };
                    Grid.SetRow(seatLayout, 1);
                    Grid.SetColumn(seatLayout, 2);

                    Label seatLabel = new Label
                    {
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        LineBreakMode = LineBreakMode.WordWrap,
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        HorizontalTextAlignment = TextAlignment.End,
                        VerticalTextAlignment = TextAlignment.Center,
                        Style = (Style)FindResource("MedReg")
                    };
                    // The text is joined from four bound spans with single spaces between them.
                    // For example, ToaXeText "A", ToaSo "3", ChoSoText "B" and ChoSo "12" read "A
                    // 3 B 12". The two captions come from the page context via "cov" and the two
                    // numbers come from the item.
                    FormattedString seatText = new FormattedString();
                    Span carriageCaption = new Span();
                    carriageCaption.SetBinding(Span.TextProperty, new Binding("BindingContext.ToaXeText", source: cov));
                    seatText.Spans.Add(carriageCaption);
                    seatText.Spans.Add(new Span { Text = " " });
                    Span carriageNumber = new Span();
                    carriageNumber.SetBinding(Span.TextProperty, new Binding("ToaSo"));
                    seatText.Spans.Add(carriageNumber);
                    seatText.Spans.Add(new Span { Text = " " });
                    Span seatCaption = new Span();
                    seatCaption.SetBinding(Span.TextProperty, new Binding("BindingContext.ChoSoText", source: cov));
                    seatText.Spans.Add(seatCaption);
                    seatText.Spans.Add(new Span { Text = " " });
                    Span seatNumber = new Span();
                    seatNumber.SetBinding(Span.TextProperty, new Binding("ChoSo"));
                    seatText.Spans.Add(seatNumber);
                    seatLabel.FormattedText = seatText;
                    seatLayout.Children.Add(seatLabel);

                    // Hiding this group through IsShowIconTicket hides every child inside it,
                    // whatever their own visibility bindings say.
                    StackLayout ticketIconLayout = new StackLayout
                    {
                        Spacing = 0,
                        Orientation = StackOrientation.Horizontal,
                        Margin = new Thickness(2, 0, 0, 0)
                    };
                    ticketIconLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShowIconTicket"));

                    // A fixed separator placed between the seat text and the status that follows
                    // it.
                    Label slashLabel = new Label
                    {
                        Style = (Style)FindResource("MedReg"),
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.End,
                        Text = " / "
                    };
                    ticketIconLayout.Children.Add(slashLabel);

                    // This label and the next show the same TaiVeText in blue or red. Which one
                    // appears depends on the item's IsDownloadedPDF and IsNotDownloadedPDF flags.
                    Label downloadedLabel = new Label
                    {
                        Style = (Style)FindResource("MedReg"),
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.End,
                        TextColor = linkColor
                    };
                    downloadedLabel.SetBinding(Label.TextProperty, new Binding("TaiVeText"));
                    downloadedLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDownloadedPDF"));
                    ticketIconLayout.Children.Add(downloadedLabel);

                    Label notDownloadedLabel = new Label
                    {
                        Style = (Style)FindResource("MedReg"),
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.End,
                        TextColor = Color.Red
                    };
                    notDownloadedLabel.SetBinding(Label.TextProperty, new Binding("TaiVeText"));
                    notDownloadedLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNotDownloadedPDF"));
                    ticketIconLayout.Children.Add(notDownloadedLabel);

                    // Drawn as a glyph from the font registered under "FontAwesomeSolid". It
                    // follows IsNotDownloadedPDF, so it appears together with the red label.
                    Label downloadIcon = new Label
                    {
                        Text = "\uF56D",
                        Margin = new Thickness(3, 0, 0, 0),
                        FontSize = 18,
                        FontFamily = (string)FindResource("FontAwesomeSolid"),
                        TextColor = linkColor,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Center
                    };
                    downloadIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNotDownloadedPDF"));
                    ticketIconLayout.Children.Add(downloadIcon);

                    // The converter turns the string name into an ImageSource while the tree is
                    // built, so each row gets its own source object. This image follows
                    // IsDownloadedPDF, so it appears alongside the blue label.
                    global::FFImageLoading.Forms.CachedImage ticketImage = new global::FFImageLoading.Forms.CachedImage
                    {
                        Source = (ImageSource)new global::FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("ticket_menu"),
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        WidthRequest = 16,
                        HorizontalOptions = LayoutOptions.End,
                        Margin = new Thickness(3, 0, 0, 0)
                    };
                    ticketImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDownloadedPDF"));
                    ticketIconLayout.Children.Add(ticketImage);

                    // Shown only while the item's IsShowProgressBar is true. This is independent
                    // of the download flags, so it can appear next to either state.
                    global::FFImageLoading.Forms.CachedImage progressImage = new global::FFImageLoading.Forms.CachedImage
                    {
                        Source = (ImageSource)new global::FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("ic_startup"),
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        WidthRequest = 16,
                        HorizontalOptions = LayoutOptions.End,
                        Margin = new Thickness(3, 0, 0, 0)
                    };
                    progressImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShowProgressBar"));
                    ticketIconLayout.Children.Add(progressImage);

                    // The status group is added after the seat label, so in the horizontal stack
                    // it sits to the right of the seat text.
                    seatLayout.Children.Add(ticketIconLayout);
                    grid.Children.Add(seatLayout);

                    // Sits under the seat text in column 2. WordWrap lets a long class name take
                    // more than one line, which grows the Auto row 2.
                    Label seatClassLabel = new Label
                    {
                        LineBreakMode = LineBreakMode.WordWrap,
                        Style = (Style)FindResource("MedLight"),
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.End
                    };
                    seatClassLabel.SetBinding(Label.TextProperty, new Binding("TenLoaiChoText"));
                    Grid.SetRow(seatClassLabel, 2);
                    Grid.SetColumn(seatClassLabel, 2);
                    grid.Children.Add(seatClassLabel);

                    // Goes in row 3, column 2, level with the document label in column 1.
                    StackLayout priceLayout = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Spacing = 0,
                        Margin = new Thickness(0)
                    };
                    Grid.SetRow(priceLayout, 3);
                    Grid.SetColumn(priceLayout, 2);

                    Label priceLabel = new Label
                    {
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.End,
                        Margin = new Thickness(0, 0, 0, 0)
                    };
                    // Shows GiaVeText struck through, two spaces, then TienThuText in blue. For
                    // example, GiaVeText "500" and TienThuText "450" read "500  450" with the
                    // first figure crossed out.
                    FormattedString priceText = new FormattedString();
                    Span originalPrice = new Span
                    {
                        TextDecorations = TextDecorations.Strikethrough
                    };
                    originalPrice.SetBinding(Span.TextProperty, new Binding("GiaVeText"));
                    priceText.Spans.Add(originalPrice);
                    priceText.Spans.Add(new Span { Text = "  " });
                    Span paidPrice = new Span
                    {
                        TextColor = Color.FromRgb(117, 136, 226)
                    };
                    paidPrice.SetBinding(Span.TextProperty, new Binding("TienThuText"));
                    priceText.Spans.Add(paidPrice);
                    priceLabel.FormattedText = priceText;
                    priceLayout.Children.Add(priceLabel);
                    grid.Children.Add(priceLayout);

                    // Spans columns 1 and 2 in row 4, so a long message can use the width beside
                    // the icon column. While the item's IsShowMesageTraVe is false, row 4 holds
                    // nothing visible.
                    Label refundLabel = new Label
                    {
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.End,
                        Style = (Style)FindResource("MedReg"),
                        TextColor = Color.Red
                    };
                    refundLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShowMesageTraVe"));
                    // The text comes from the page context through "cov", while visibility comes
                    // from the item, so every row shows the same wording and each row decides for
                    // itself whether to show it.
                    refundLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.VeDaTraLaiText", source: cov));
                    Grid.SetRow(refundLabel, 4);
                    Grid.SetColumn(refundLabel, 1);
                    Grid.SetColumnSpan(refundLabel, 2);
                    grid.Children.Add(refundLabel);

                    // The grid is wrapped in the root StackLayout so the tap recognizer added
                    // earlier covers the whole row.
                    root.Children.Add(grid);
                    return root;
                }

                /// <summary>
                /// Walks parentValues nearest first and returns the first match from any element
                /// that has a name scope attached. Entries that are not BindableObject are skipped.
                /// </summary>
                private object FindReference(string name)
                {
                    foreach (object value in parentValues)
                    {
                        if (value is BindableObject bindable)
                        {
                            // GetNameScope yields null for an element without a scope, which the
                            // null-conditional call below turns into a miss instead of an
                            // exception.
                            INameScope scope = NameScope.GetNameScope(bindable);
                            object found = scope?.FindByName(name);
                            if (found != null)
                            {
                                return found;
                            }
                        }
                    }
                    // Null when no element resolves the name. Callers then bind with a null
                    // source.
                    return null;
                }

                /// <summary>
                /// Checks each VisualElement's own Resources in parentValues order, then falls back
                /// to the application-wide dictionary.
                /// </summary>
                private object FindResource(string key)
                {
                    foreach (object value in parentValues)
                    {
                        // Elements whose Resources dictionary is null are skipped rather than
                        // dereferenced.
                        if (value is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object resource))
                        {
                            return resource;
                        }
                    }
                    // Consulted only after every element misses. Application.Current can be null,
                    // for example when no application instance exists, so it is checked before
                    // use.
                    if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out object appResource))
                    {
                        return appResource;
                    }
                    // Null means the key exists at no level. The casts at the call sites then
                    // produce a null Style or font family rather than an error.
                    return null;
                }
            }
        }
    }
}
