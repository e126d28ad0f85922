/*
 * Builds the passenger-details page in code: a header with a back tap, a form two-way bound to the
 * binding context, a saved-passenger list shown while IsShowDanhSachHK is true, and a confirm
 * button bound to OkCommand.
 */
using System;
using FFImageLoading.Forms;
using Infra.Common.Form.Helpers;
using Prism.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.CheckOut.Views
{
    public partial class ThongTinHanhKhachChiTiet : ContentPage
    {
        /// <summary>
        /// Holds the page itself, so taps inside the form can bind to commands on the page's
        /// BindingContext as their source.
        /// </summary>
        private ThongTinHanhKhachChiTiet cov;
        private Label lblHoTen;
        private Label lblSoGiayTo;
        /// <summary>
        /// The saved-passenger list; its row template is set by the constructor.
        /// </summary>
        private ListView cvs;

        private static object GetResource(string key)
        {
            return Application.Current.Resources[key];
        }

        private static string Translate(string key)
        {
            // Passes a null service provider and casts the result to string.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private static BoxView CreateSeparator()
        {
            return new BoxView
            {
                Color = Color.FromHex("#CCD0D4"),
                WidthRequest = 1,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
        }

        /// <summary>
        /// The root's -35 bottom margin and matching padding let the white background extend 35
        /// units past the bottom edge.
        /// </summary>
        private void InitializeComponent()
        {
            cov = this;
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            BackgroundColor = Color.FromHex("#2FA4E7");

            var root = new StackLayout
            {
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(0, 0, 0, -35),
                Padding = new Thickness(0, 0, 0, 35)
            };

            // Header
            var header = new Grid
            {
                VerticalOptions = LayoutOptions.Start,
                RowSpacing = 0,
                ColumnSpacing = 0,
                Margin = new Thickness(0, 0, 0, 1),
                BackgroundColor = Color.FromHex("#2FA4E7")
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
            Grid.SetColumn(backButton, 0);
            Grid.SetRow(backButton, 0);
            var backTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            backTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("GoBackCommand"));
            backButton.GestureRecognizers.Add(backTap);
            var backIcon = new Label
            {
                Text = "\uF053",
                FontSize = 20,
                FontFamily = (OnPlatform<string>)GetResource("FontAwesomeSolid"),
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            backButton.Children.Add(backIcon);
            header.Children.Add(backButton);

            var titleStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                Spacing = 0
            };
            Grid.SetColumn(titleStack, 1);
            Grid.SetRow(titleStack, 0);
            var titleLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)GetResource("LargeBold"),
                TextColor = Color.White,
                BackgroundColor = Color.Transparent,
                Text = Translate("Enter_passenger_information")
            };
            titleStack.Children.Add(titleLabel);
            header.Children.Add(titleStack);
            root.Children.Add(header);

            // Body
            var body = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var sectionLabel = new Label
            {
                Text = Translate("Information_of_train_passengers"),
                Margin = new Thickness(5, 0, 0, 0),
                Style = (Style)GetResource("LargeBold"),
                FontSize = 16
            };
            body.Children.Add(sectionLabel);

            var formStack = new StackLayout
            {
                Padding = new Thickness(5, 5, 5, 5),
                BackgroundColor = Color.White,
                Margin = new Thickness(0),
                Spacing = 0
            };

            var form = new Grid();
            form.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
            form.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });
            form.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            form.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            form.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            form.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            form.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            form.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            form.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            form.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
            form.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            form.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var typeIcon = new CachedImage
            {
                HeightRequest = 45,
                WidthRequest = 45,
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            typeIcon.SetBinding(CachedImage.SourceProperty, new Binding("DoiTuong.Icon"));
            Grid.SetRow(typeIcon, 0);
            Grid.SetColumn(typeIcon, 0);
            Grid.SetRowSpan(typeIcon, 2);
            form.Children.Add(typeIcon);

            var typeTitle = new Label
            {
                Text = Translate("Passenger_type"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                Style = (Style)GetResource("SmallBold"),
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(typeTitle, 0);
            Grid.SetColumn(typeTitle, 1);
            form.Children.Add(typeTitle);

            var typeFrame = new Frame
            {
                BackgroundColor = Color.FromHex("#DBF7E8"),
                Padding = new Thickness(10, 5),
                CornerRadius = 5f,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HasShadow = false,
                Margin = new Thickness(0, 0, 0, 5)
            };
            Grid.SetRow(typeFrame, 1);
            Grid.SetColumn(typeFrame, 1);
            var typeTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            typeTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.TapDoiTuongCommand", source: cov));
            typeTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            typeFrame.GestureRecognizers.Add(typeTap);
            var typeName = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.NoWrap,
                Style = (Style)GetResource("MedLight")
            };
            typeName.SetBinding(Label.TextProperty, new Binding("DoiTuong.TenPTTranslate"));
            typeFrame.Content = typeName;
            form.Children.Add(typeFrame);

            var separator1 = CreateSeparator();
            Grid.SetRow(separator1, 2);
            Grid.SetColumn(separator1, 0);
            Grid.SetColumnSpan(separator1, 3);
            form.Children.Add(separator1);

            lblHoTen = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = (Style)GetResource("SmallBold"),
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(lblHoTen, 3);
            Grid.SetColumn(lblHoTen, 0);
            Grid.SetColumnSpan(lblHoTen, 3);
            var hoTenText = new FormattedString();
            hoTenText.Spans.Add(new Span { Text = Translate("Full_name") });
            hoTenText.Spans.Add(new Span { Text = " *", TextColor = Color.Red, Style = (Style)GetResource("MicroLight") });
            lblHoTen.FormattedText = hoTenText;
            form.Children.Add(lblHoTen);

            var hoTenEntry = new Entry
            {
                HeightRequest = 30,
                Placeholder = Translate("Enter_full_name"),
                IsSpellCheckEnabled = false,
                IsTextPredictionEnabled = false,
                ClearButtonVisibility = ClearButtonVisibility.WhileEditing,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                Style = (Style)GetResource("MedReg")
            };
            hoTenEntry.SetBinding(Entry.TextProperty, new Binding("HoTen", BindingMode.TwoWay));
            Grid.SetRow(hoTenEntry, 4);
            Grid.SetColumn(hoTenEntry, 0);
            Grid.SetColumnSpan(hoTenEntry, 3);
            form.Children.Add(hoTenEntry);

            var separator2 = CreateSeparator();
            Grid.SetRow(separator2, 5);
            Grid.SetColumn(separator2, 0);
            Grid.SetColumnSpan(separator2, 3);
            form.Children.Add(separator2);

            lblSoGiayTo = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = (Style)GetResource("SmallBold"),
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(lblSoGiayTo, 6);
            Grid.SetColumn(lblSoGiayTo, 0);
            Grid.SetColumnSpan(lblSoGiayTo, 3);
            var soGiayToText = new FormattedString();
            var soGiayToTitle = new Span();
            soGiayToTitle.SetBinding(Span.TextProperty, new Binding("SoGiayToTitle", BindingMode.OneWay));
            soGiayToText.Spans.Add(soGiayToTitle);
            soGiayToText.Spans.Add(new Span { Text = " *", TextColor = Color.Red });
            lblSoGiayTo.FormattedText = soGiayToText;
            form.Children.Add(lblSoGiayTo);

            var soGiayToEntry = new Entry
            {
                HeightRequest = 30,
                IsSpellCheckEnabled = false,
                IsTextPredictionEnabled = false,
                ClearButtonVisibility = ClearButtonVisibility.WhileEditing,
                Keyboard = Keyboard.Default,
                Style = (Style)GetResource("MedReg"),
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            soGiayToEntry.SetBinding(Entry.PlaceholderProperty, new Binding("SoGiayToPlaceholder", BindingMode.OneWay));
            soGiayToEntry.SetBinding(Entry.TextProperty, new Binding("SoGiayTo", BindingMode.TwoWay));
            soGiayToEntry.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabledSoGiayTo"));
            Grid.SetRow(soGiayToEntry, 7);
            Grid.SetColumn(soGiayToEntry, 0);
            Grid.SetColumnSpan(soGiayToEntry, 3);
            form.Children.Add(soGiayToEntry);

            var separator3 = CreateSeparator();
            Grid.SetRow(separator3, 8);
            Grid.SetColumn(separator3, 0);
            Grid.SetColumnSpan(separator3, 3);
            form.Children.Add(separator3);

            formStack.Children.Add(form);
            body.Children.Add(formStack);

            // Saved passengers
            var gap = new BoxView
            {
                Margin = new Thickness(0, 5, 0, 5),
                Color = Color.FromHex("#F0F0F0"),
                HeightRequest = 10,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            gap.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShowDanhSachHK"));
            body.Children.Add(gap);

            var listHeader = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Margin = new Thickness(0)
            };
            listHeader.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShowDanhSachHK"));
            var listTitle = new Label
            {
                Text = Translate("Select_passenger_information"),
                Margin = new Thickness(5),
                Style = (Style)GetResource("LargeBold"),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = 16
            };
            listHeader.Children.Add(listTitle);
            var removeLabel = new Label
            {
                Margin = new Thickness(0, 0, 5, 0),
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Style = (Style)GetResource("MedBold")
            };
            removeLabel.SetBinding(Label.TextProperty, new Binding("TextXoaHK"));
            var removeTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            removeTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.TapChonXoaHKCommand", source: cov));
            removeTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            removeLabel.GestureRecognizers.Add(removeTap);
            listHeader.Children.Add(removeLabel);
            body.Children.Add(listHeader);

            var listLine = new BoxView
            {
                HeightRequest = 1,
                Color = Color.FromHex("#CCD0D4"),
                Margin = new Thickness(5, 0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            listLine.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShowDanhSachHK"));
            body.Children.Add(listLine);

            var columnHeader = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0
            };
            columnHeader.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShowDanhSachHK"));
            columnHeader.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            columnHeader.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            columnHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35) });
            columnHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            columnHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90) });
            columnHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });
            columnHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });

            var nameHeader = new Label
            {
                Margin = new Thickness(0, 5),
                Text = Translate("Full_name"),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)GetResource("MedBold")
            };
            Grid.SetRow(nameHeader, 0);
            Grid.SetColumn(nameHeader, 1);
            columnHeader.Children.Add(nameHeader);

            var passportHeader = new Label
            {
                Margin = new Thickness(0, 5),
                Text = Translate("Passport_number"),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)GetResource("MedBold")
            };
            Grid.SetRow(passportHeader, 0);
            Grid.SetColumn(passportHeader, 2);
            columnHeader.Children.Add(passportHeader);

            var typeHeader = new Label
            {
                Margin = new Thickness(0, 5),
                Text = Translate("Passenger_type"),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)GetResource("MedBold")
            };
            Grid.SetRow(typeHeader, 0);
            Grid.SetColumn(typeHeader, 3);
            columnHeader.Children.Add(typeHeader);

            var headerLine = new BoxView
            {
                Margin = new Thickness(5, 0),
                Color = Color.FromHex("#CCD0D4"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(headerLine, 1);
            Grid.SetColumn(headerLine, 0);
            Grid.SetColumnSpan(headerLine, 5);
            columnHeader.Children.Add(headerLine);
            body.Children.Add(columnHeader);

            var passengerList = new ListView
            {
                HasUnevenRows = true,
                SeparatorColor = Color.FromHex("#CCD0D4"),
                IsPullToRefreshEnabled = false,
                SeparatorVisibility = SeparatorVisibility.Default,
                Margin = new Thickness(0)
            };
            cvs = passengerList;
            passengerList.SetBinding(ListView.ItemsSourceProperty, new Binding("DanhSachHK"));
            passengerList.ItemTapped += ListView_ItemTapped;
            passengerList.ItemSelected += ListView_ItemSelected;
            var itemTappedBehavior = new EventToCommandBehavior
            {
                EventArgsParameterPath = "Item",
                EventName = "ItemTapped"
            };
            itemTappedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("ItemSelectedCommand"));
            passengerList.Behaviors.Add(itemTappedBehavior);
            body.Children.Add(passengerList);

            root.Children.Add(body);

            // Footer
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
                BackgroundColor = Color.FromHex("#2FA4E7"),
                HeightRequest = 40,
                CornerRadius = 20,
                Text = Translate("Confirm"),
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                Style = (Style)GetResource("MedReg")
            };
            confirmButton.SetBinding(Button.CommandProperty, new Binding("OkCommand"));
            footer.Children.Add(confirmButton);
            root.Children.Add(footer);

            Content = root;
        }
    }
}
