/*
 * Builds the invoice-information page's UI in code rather than XAML. InitializeComponent creates a
 * blue header with a back button and a title, then a form of four bound entries: buyer, company,
 * tax code and address. Below the form sit a list of existing invoices and a confirm button, and
 * the tree is assigned to Content. Helper methods make the grid-placed labels, entries and
 * separators, and resolve app styles and localized text. Bindings use paths on the BindingContext,
 * and the list section's parts follow IsShowDanhSachHD.
 */
using System;
using GarsaTec.CheckOut.ViewModels;
using Xamarin.Forms;

namespace GarsaTec.CheckOut.Views
{
    public partial class ThongTinHoaDonChiTiet : ContentPage
    {
        private static readonly Color HeaderColor = Color.FromHex("#2FA4E7");
        private static readonly Color LineColor = Color.FromHex("#CCD0D4");

        /// <summary>
        /// The form grid has four groups of three rows (20, 30 and 1 high), so field n uses rows
        /// 3n, 3n+1 and 3n+2; the tax code, for example, uses rows 6, 7 and 8. The delete tap
        /// reaches its command through the page, by binding "BindingContext." with the page as
        /// source.
        /// </summary>
        private void InitializeComponent()
        {
            var nameScope = Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("cov", this);
            // Must follow the registration; before it, the lookup finds nothing.
            cov = this.FindByName<ContentPage>("cov");
            if (StyleId == null)
            {
                StyleId = "cov";
            }

            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            BackgroundColor = HeaderColor;

            var root = new StackLayout
            {
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(0, 0, 0, -35),
                Padding = new Thickness(0, 0, 0, 35)
            };

            var header = new Grid
            {
                VerticalOptions = LayoutOptions.Start,
                RowSpacing = 0,
                ColumnSpacing = 0,
                Margin = new Thickness(0, 0, 0, 1),
                BackgroundColor = HeaderColor
            };
            header.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100, GridUnitType.Star) });

            var backButton = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            var backTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            backTap.SetBinding(TapGestureRecognizer.CommandProperty, "GoBackCommand");
            backButton.GestureRecognizers.Add(backTap);
            backButton.Children.Add(new Label
            {
                Text = "\uF053",
                FontSize = 20,
                FontFamily = (OnPlatform<string>)GetResource("FontAwesomeSolid"),
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            });
            header.Children.Add(backButton, 0, 0);

            var titleLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                Spacing = 0
            };
            titleLayout.Children.Add(new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)GetResource("LargeBold"),
                TextColor = Color.White,
                BackgroundColor = Color.Transparent,
                Text = Translate("Enter_invoice_information")
            });
            header.Children.Add(titleLayout, 1, 0);
            root.Children.Add(header);

            var body = new StackLayout
            {
                Padding = new Thickness(5),
                Margin = new Thickness(0),
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var form = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            for (var i = 0; i < 4; i++)
            {
                form.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                form.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
                form.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            }
            form.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            form.Children.Add(CreateFieldLabel(0, "Buyer", false));
            form.Children.Add(CreateFieldEntry(1, "Enter_buyer", "NguoiMua", 100));
            form.Children.Add(CreateSeparator(2));

            form.Children.Add(CreateFieldLabel(3, "Company_name", true));
            form.Children.Add(CreateFieldEntry(4, "Enter_company_name", "CongTy", 100));
            form.Children.Add(CreateSeparator(5));

            form.Children.Add(CreateFieldLabel(6, "Tax_code", true));
            var taxCodeEntry = CreateFieldEntry(7, "Enter_tax_code", "MaSoThue", 50);
            taxCodeEntry.Keyboard = Keyboard.Telephone;
            taxCodeEntry.Behaviors.Add(new GarsaTec.Common.Helpers.NumericExtendValidationBehavior());
            form.Children.Add(taxCodeEntry);
            form.Children.Add(CreateSeparator(8));

            form.Children.Add(CreateFieldLabel(9, "Address", true));
            form.Children.Add(CreateFieldEntry(10, "Enter_address", "DiaChi", 255));
            form.Children.Add(CreateSeparator(11));

            body.Children.Add(form);

            var spacer = new BoxView
            {
                Margin = new Thickness(0, 5, 0, 5),
                Color = Color.FromHex("#F0F0F0"),
                HeightRequest = 10,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            spacer.SetBinding(VisualElement.IsVisibleProperty, "IsShowDanhSachHD");
            body.Children.Add(spacer);

            var listTitle = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Margin = new Thickness(0)
            };
            listTitle.SetBinding(VisualElement.IsVisibleProperty, "IsShowDanhSachHD");
            listTitle.Children.Add(new Label
            {
                Text = Translate("Select_invoice_information"),
                Margin = new Thickness(5),
                Style = (Style)GetResource("LargeBold"),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = 16
            });

            var deleteLabel = new Label
            {
                Margin = new Thickness(0, 0, 5, 0),
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Style = (Style)GetResource("MedBold")
            };
            deleteLabel.SetBinding(Label.TextProperty, "TextXoaHD");
            var deleteTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.TapChonXoaHoaDonCommand", source: this));
            deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            deleteLabel.GestureRecognizers.Add(deleteTap);
            listTitle.Children.Add(deleteLabel);
            body.Children.Add(listTitle);

            body.Children.Add(CreateListLine());

            var columnsHeader = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(5)
            };
            columnsHeader.SetBinding(VisualElement.IsVisibleProperty, "IsShowDanhSachHD");
            columnsHeader.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            columnsHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            columnsHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            columnsHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            columnsHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            columnsHeader.Children.Add(CreateColumnHeader("Company_name"), 0, 0);
            columnsHeader.Children.Add(CreateColumnHeader("Tax_code"), 1, 0);
            columnsHeader.Children.Add(CreateColumnHeader("Address"), 2, 0);
            body.Children.Add(columnsHeader);

            body.Children.Add(CreateListLine());

            var invoiceList = new ListView
            {
                HasUnevenRows = true,
                SeparatorColor = LineColor,
                IsPullToRefreshEnabled = false,
                SeparatorVisibility = SeparatorVisibility.Default,
                Margin = new Thickness(0)
            };
            invoiceList.SetBinding(ListView.ItemsSourceProperty, "DanhSachHD");
            invoiceList.ItemTapped += ListView_ItemTapped;
            invoiceList.ItemSelected += ListView_ItemSelected;
            var itemTappedBehavior = new Prism.Behaviors.EventToCommandBehavior
            {
                EventArgsParameterPath = "Item",
                EventName = "ItemTapped"
            };
            itemTappedBehavior.SetBinding(Prism.Behaviors.EventToCommandBehavior.CommandProperty, "ItemSelectedCommand");
            invoiceList.Behaviors.Add(itemTappedBehavior);
            invoiceList.ItemTemplate = TaoMauHoaDon();
            body.Children.Add(invoiceList);

            root.Children.Add(body);

            var footer = new StackLayout
            {
                Padding = new Thickness(6),
                BackgroundColor = Color.White,
                Spacing = 0,
                Margin = new Thickness(0),
                HeightRequest = 40,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.End
            };
            var confirmButton = new Button
            {
                BackgroundColor = HeaderColor,
                HeightRequest = 40,
                CornerRadius = 20,
                Text = Translate("Confirm"),
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                Style = (Style)GetResource("MedReg")
            };
            confirmButton.SetBinding(Button.CommandProperty, "OkCommand");
            footer.Children.Add(confirmButton);
            root.Children.Add(footer);

            Content = root;
        }

        private static Label CreateFieldLabel(int row, string textKey, bool required)
        {
            var text = new FormattedString();
            text.Spans.Add(new Span { Text = Translate(textKey) });
            // Required fields get a red " *" span after the translated text.
            if (required)
            {
                text.Spans.Add(new Span { Text = " *", TextColor = Color.Red });
            }

            var label = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = (Style)GetResource("SmallBold"),
                FormattedText = text
            };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 0);
            return label;
        }

        private static Entry CreateFieldEntry(int row, string placeholderKey, string path, int maxLength)
        {
            var entry = new Entry
            {
                HeightRequest = 30,
                Placeholder = Translate(placeholderKey),
                IsSpellCheckEnabled = false,
                IsTextPredictionEnabled = false,
                ClearButtonVisibility = ClearButtonVisibility.WhileEditing,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                Style = (Style)GetResource("MedReg"),
                MaxLength = maxLength
            };
            // Two-way, so edits write back to the view-model property named by path.
            entry.SetBinding(Entry.TextProperty, path, BindingMode.TwoWay);
            Grid.SetRow(entry, row);
            Grid.SetColumn(entry, 0);
            Grid.SetColumnSpan(entry, 3);
            return entry;
        }

        private static BoxView CreateSeparator(int row)
        {
            var separator = new BoxView
            {
                Color = LineColor,
                WidthRequest = 1,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(separator, row);
            Grid.SetColumn(separator, 0);
            Grid.SetColumnSpan(separator, 3);
            return separator;
        }

        private static BoxView CreateListLine()
        {
            var line = new BoxView
            {
                HeightRequest = 1,
                Color = LineColor,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Each list line shows or hides together with the rest of the list section.
            line.SetBinding(VisualElement.IsVisibleProperty, "IsShowDanhSachHD");
            return line;
        }

        private static Label CreateColumnHeader(string textKey)
        {
            return new Label
            {
                Margin = new Thickness(0, 5),
                Text = Translate(textKey),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)GetResource("MedBold")
            };
        }

        private static object GetResource(string key)
        {
            // A missing key leaves value null, so callers then receive a null style or font.
            Application.Current.Resources.TryGetValue(key, out var value);
            return value;
        }

        private static string Translate(string key)
        {
            // ProvideValue gets no service provider here; its result is cast to string.
            return (string)new Infra.Common.Form.Helpers.TranslateExtension { Text = key }.ProvideValue(null);
        }
    }
}
