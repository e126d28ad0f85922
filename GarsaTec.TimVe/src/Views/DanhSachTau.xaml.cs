namespace GarsaTec.TimVe.Views
{
    using System.CodeDom.Compiler;
    using Xamarin.Forms;
    using System;
    using GarsaTec.TimVe.ViewModels;
    using Xamarin.Forms.Xaml;
    using Xamarin.Forms.Xaml.Diagnostics;
    using FFImageLoading.Forms;
    using Prism.Behaviors;
    using Infra.Common.Form.Helpers;
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DanhSachTau : global::Xamarin.Forms.ContentPage
    {
        /// <summary>
        /// The page itself, set first thing in InitializeComponent.
        /// </summary>
        private DanhSachTau cov;

        /// <summary>
        /// Builds the page in code; the train list takes its cards from ItemTemplateLoader.
        /// </summary>
        public DanhSachTau()
        {
            InitializeComponent();
        }

        private static readonly Color HeaderColor = Color.FromHex("#2FA4E7");
        private static readonly Color PageBackgroundColor = Color.FromHex("#F3F1F4");
        private static readonly Color ArrowColor = Color.FromHex("#989898");
        private static readonly Color SeparatorColor = Color.FromHex("#CCD0D4");
        
        [GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent() {
            cov = this;
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            BackgroundColor = HeaderColor;

            var mainLayout = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = PageBackgroundColor,
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, -35),
                Padding = new Thickness(0, 0, 0, 35)
            };

            // Header: back button and title
            var header = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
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
            backButton.GestureRecognizers.Add(CreateTapGesture("GoBackCommand"));
            backButton.Children.Add(new Label
            {
                Text = "\uF053",
                FontSize = 20,
                FontFamily = GetResource<string>("FontAwesomeSolid"),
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
                HorizontalOptions = LayoutOptions.Start
            };
            var title = new Label
            {
                Style = GetResource<Style>("LargeBold"),
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                BackgroundColor = Color.Transparent
            };
            title.SetBinding(Label.TextProperty, "TieuDeText");
            titleLayout.Children.Add(title);
            header.Children.Add(titleLayout, 1, 0);
            mainLayout.Children.Add(header);

            // Date switcher: previous, current and next travel date
            var dateBar = new Grid
            {
                Margin = new Thickness(0, 0, 0, 1),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White
            };
            dateBar.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            dateBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            dateBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            dateBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            dateBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            dateBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });

            dateBar.Children.Add(CreateDateArrow("\uF053", "IsEnabledGiam", "OpacityGiam", "giam"), 0, 0);

            var previousDate = new StackLayout
            {
                Padding = new Thickness(5),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            previousDate.SetBinding(VisualElement.IsEnabledProperty, "IsEnabledGiam");
            previousDate.SetBinding(VisualElement.OpacityProperty, "OpacityGiam");
            var previousDateText = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Style = GetResource<Style>("SmallLight"),
                FormattedText = CreateDateText("PreDate")
            };
            previousDateText.GestureRecognizers.Add(CreateTapGesture("ThayDoiNgayDiCommand", "giam"));
            previousDate.Children.Add(previousDateText);
            dateBar.Children.Add(previousDate, 1, 0);

            var currentDate = new StackLayout
            {
                Padding = new Thickness(5),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            currentDate.Children.Add(new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Style = GetResource<Style>("SmallBold"),
                FormattedText = CreateDateText("CurrentDate")
            });
            dateBar.Children.Add(currentDate, 2, 0);

            var nextDate = new StackLayout
            {
                Padding = new Thickness(5),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            nextDate.SetBinding(VisualElement.IsEnabledProperty, "IsEnabledTang");
            nextDate.SetBinding(VisualElement.OpacityProperty, "OpacityTang");
            var nextDateText = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Style = GetResource<Style>("SmallLight"),
                FormattedText = CreateDateText("NextDate")
            };
            nextDateText.GestureRecognizers.Add(CreateTapGesture("ThayDoiNgayDiCommand", "tang"));
            nextDate.Children.Add(nextDateText);
            dateBar.Children.Add(nextDate, 3, 0);

            dateBar.Children.Add(CreateDateArrow("\uF054", "IsEnabledTang", "OpacityTang", "tang"), 4, 0);
            mainLayout.Children.Add(dateBar);

            mainLayout.Children.Add(new BoxView
            {
                Color = SeparatorColor,
                HeightRequest = 1,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            });

            // Sort headers
            var sortFrame = new Frame
            {
                HasShadow = false,
                Margin = new Thickness(0, 0, 0, 5),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = 0
            };
            var sortLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, 5, 10, 5),
                BackgroundColor = Color.White
            };
            var sortGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            sortGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            sortGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
            sortGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            sortGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
            sortGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            sortGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
            sortGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            sortGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
            sortGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            sortGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });

            var availableHeader = CreateSortHeader("SapXepChoConCommand", "Available", "ChoConOrder", LayoutOptions.FillAndExpand, new Thickness(0, 0, 5, 0));
            sortGrid.Children.Add(availableHeader, 0, 0);
            Grid.SetColumnSpan(availableHeader, 2);

            sortGrid.Children.Add(CreateColumnSeparator(), 2, 0);
            sortGrid.Children.Add(CreateSortHeader("SapXepGioDiCommand", "Departure", "GioDiOrder", LayoutOptions.Fill, new Thickness(0, 0, 5, 0)), 3, 0);
            sortGrid.Children.Add(CreateColumnSeparator(), 4, 0);
            sortGrid.Children.Add(CreateSortHeader("SapXepThoiGianCommand", "Duration", "ThoiGianOrder", LayoutOptions.Fill, new Thickness(0, 0, 5, 0)), 5, 0);
            sortGrid.Children.Add(CreateColumnSeparator(), 6, 0);

            var arrivalHeader = CreateSortHeader("SapXepGioDenCommand", "Arrival", "GioDenOrder", LayoutOptions.Fill, new Thickness(0, 0, 10, 0));
            arrivalHeader.Margin = new Thickness(0, 0, 10, 0);
            sortGrid.Children.Add(arrivalHeader, 7, 0);
            Grid.SetColumnSpan(arrivalHeader, 2);

            sortLayout.Children.Add(sortGrid);
            sortFrame.Content = sortLayout;
            mainLayout.Children.Add(sortFrame);

            // Shown when no trains were found
            var trainsNotFound = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 150, 10, 5)
            };
            trainsNotFound.SetBinding(VisualElement.IsVisibleProperty, "IsNotShowDanhSach");
            var trainImage = new CachedImage
            {
                Source = ImageSource.FromFile("train_transparent"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 80,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFit
            };
            Grid.SetRowSpan(trainImage, 3);
            trainsNotFound.Children.Add(trainImage);
            trainsNotFound.Children.Add(new Label
            {
                Style = GetResource<Style>("MedReg"),
                TextColor = HeaderColor,
                FontSize = 16,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.Transparent,
                Text = Translate("There_are_no_trains")
            });
            mainLayout.Children.Add(trainsNotFound);

            // Train list
            var trainList = new ListView
            {
                BackgroundColor = PageBackgroundColor,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HasUnevenRows = true,
                IsPullToRefreshEnabled = false,
                SeparatorVisibility = SeparatorVisibility.None
            };
            trainList.SetBinding(VisualElement.IsVisibleProperty, "IsShowDanhSach");
            trainList.SetBinding(ListView.ItemsSourceProperty, "DanhSachTau");
            trainList.ItemTapped += ListView_ItemTapped;
            trainList.ItemSelected += ListView_ItemSelected;

            var itemTappedBehavior = new EventToCommandBehavior
            {
                EventArgsParameterPath = "Item",
                EventName = "ItemTapped"
            };
            itemTappedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "ItemSelectedCommand");
            trainList.Behaviors.Add(itemTappedBehavior);

            var itemTemplateLoader = new ItemTemplateLoader { root = this };
            var itemTemplate = new DataTemplate(itemTemplateLoader.LoadDataTemplate);
            itemTemplateLoader.parentValues = new object[] { itemTemplate, trainList, mainLayout, this };
            trainList.ItemTemplate = itemTemplate;
            mainLayout.Children.Add(trainList);

            // Loading indicator
            var loading = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 150, 0, 0)
            };
            loading.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");
            loading.Children.Add(new CachedImage
            {
                Source = ImageSource.FromFile("ic_startup"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 30,
                WidthRequest = 30
            });
            loading.Children.Add(new Label
            {
                Text = Translate("Loading"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Style = GetResource<Style>("MedLight")
            });
            mainLayout.Children.Add(loading);

            Content = mainLayout;
        }

        private static T GetResource<T>(string key)
        {
            // A resource written as OnPlatform (the icon font) holds one value per platform; its
            // conversion picks the value of this one.
            var value = Application.Current.Resources[key];
            return value is OnPlatform<T> onPlatform ? (T)onPlatform : (T)value;
        }

        private static string Translate(string key)
        {
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static TapGestureRecognizer CreateTapGesture(string commandPath, string commandParameter = null)
        {
            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            if (commandParameter != null)
            {
                tap.CommandParameter = commandParameter;
            }
            return tap;
        }

        private static Label CreateDateArrow(string glyph, string enabledPath, string opacityPath, string commandParameter)
        {
            var arrow = new Label
            {
                Text = glyph,
                FontSize = 18,
                FontFamily = GetResource<string>("FontAwesomeSolid"),
                TextColor = ArrowColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(5)
            };
            arrow.SetBinding(VisualElement.IsEnabledProperty, enabledPath);
            arrow.SetBinding(VisualElement.OpacityProperty, opacityPath);
            arrow.GestureRecognizers.Add(CreateTapGesture("ThayDoiNgayDiCommand", commandParameter));
            return arrow;
        }

        private static FormattedString CreateDateText(string datePath)
        {
            var dayOfWeek = new Span();
            dayOfWeek.SetBinding(Span.TextProperty, datePath + ".DayofWeekText");
            var date = new Span();
            date.SetBinding(Span.TextProperty, new Binding(datePath + ".Date", stringFormat: " {0:dd/MM/yyyy}"));

            var text = new FormattedString();
            text.Spans.Add(dayOfWeek);
            text.Spans.Add(new Span { Text = "\n" });
            text.Spans.Add(date);
            return text;
        }

        private static StackLayout CreateSortHeader(string commandPath, string textKey, string orderPath, LayoutOptions textVerticalOptions, Thickness iconMargin)
        {
            var sortHeader = new StackLayout { Orientation = StackOrientation.Horizontal };
            sortHeader.GestureRecognizers.Add(CreateTapGesture(commandPath));

            var text = new Label
            {
                Text = Translate(textKey),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = textVerticalOptions,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Style = GetResource<Style>("MicroBold"),
                FontSize = 11
            };
            text.SetBinding(VisualElement.OpacityProperty, orderPath + ".Opacity");
            sortHeader.Children.Add(text);

            var icon = new CachedImage
            {
                HorizontalOptions = LayoutOptions.Start,
                Margin = iconMargin,
                HeightRequest = 10
            };
            icon.SetBinding(CachedImage.SourceProperty, orderPath + ".Icon");
            icon.SetBinding(VisualElement.IsVisibleProperty, orderPath + ".IsActive");
            icon.SetBinding(VisualElement.OpacityProperty, orderPath + ".Opacity");
            sortHeader.Children.Add(icon);

            return sortHeader;
        }

        private static BoxView CreateColumnSeparator()
        {
            return new BoxView
            {
                Color = SeparatorColor,
                WidthRequest = 1,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
        }

        /// <summary>
        /// Clears the highlight after a tap; the tap itself reaches the view model through the
        /// list's EventToCommandBehavior.
        /// </summary>
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }

        /// <summary>
        /// Does the same work as the tap handler, so selecting an item also clears the highlight
        /// and stops further selection.
        /// </summary>
        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }

        sealed class ItemTemplateLoader
        {
            internal DanhSachTau root;
            internal object[] parentValues;

            /// <summary>
            /// Returns a ViewCell whose frame wraps a 4-row by 5-column grid. Column 0 holds the
            /// picture with the train code over it, columns 1 and 3 hold departure and arrival
            /// time, date and station, column 2 holds travel time and free seats, and column 4
            /// holds the arrow.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // [Create the visuals for the data template]
                var columnDefinition1 = new ColumnDefinition();
                var columnDefinition2 = new ColumnDefinition();
                var columnDefinition3 = new ColumnDefinition();
                var columnDefinition4 = new ColumnDefinition();
                var columnDefinition5 = new ColumnDefinition();

                var rowDefinition1 = new RowDefinition();
                var rowDefinition2 = new RowDefinition();
                var rowDefinition3 = new RowDefinition();
                var rowDefinition4 = new RowDefinition();

                var cachedImage = new FFImageLoading.Forms.CachedImage();
                var imageBinding = new Binding();
                imageBinding.Path = "Icon";

                var tenGaDiLabel = new Label
                {
                    Style = (Style)Application.Current.Resources["MedReg"],
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                var tenGaDiBinding = new Binding();
                tenGaDiBinding.Path = "TenGaDi";

                var maTauLabel = new Label
                {
                    Style = (Style)Application.Current.Resources["LargeBold"]
                };
                var maTauBinding = new Binding();
                maTauBinding.Path = "MacTau";

                var gioDiLabel = new Label
                {
                    Style = (Style)Application.Current.Resources["LargeBold"]
                };
                var gioDiBinding = new Binding();
                gioDiBinding.Path = "GioDi";
                // "hh" in a TimeSpan format is hours 0–23 with no AM/PM, so 14:05 shows as
                // "14:05"; the colon must be escaped because TimeSpan custom formats treat an
                // unescaped ':' as an error.
                gioDiBinding.StringFormat = "{0:hh\\:mm}";


                var ngayDiLabel = new Label
                {
                    Style = (Style)Application.Current.Resources["SmallLight"]
                };
                var ngayDiBinding = new Binding();
                ngayDiBinding.Path = "NgayDi";
                // The leading space is part of the output, so a date shows as " 25/12/2024"; this
                // format applies to DateTime values, and a value of another type is shown without
                // it.
                ngayDiBinding.StringFormat = " {0:dd/MM/yyyy}";


                var gioDenLabel = new Label
                {
                    Style = (Style)Application.Current.Resources["LargeBold"]
                };
                var gioDenBinding = new Binding();
                gioDenBinding.Path = "GioDen";
                gioDenBinding.StringFormat = "{0:hh\\:mm}";


                var ngayDenLabel = new Label
                {
                    Style = (Style)Application.Current.Resources["SmallLight"]
                };
                var ngayDenBinding = new Binding();
                ngayDenBinding.Path = "NgayDen";
                ngayDenBinding.StringFormat = " {0:dd/MM/yyyy}";


                var middleLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                var thoiGianDiTauLabel = new Label
                {
                    Style = (Style)Application.Current.Resources["SmallLight"],
                    LineBreakMode = LineBreakMode.NoWrap,
                    HorizontalTextAlignment = TextAlignment.Center
                };

                var thoiGianDiTauBinding = new Binding();
                thoiGianDiTauBinding.Path = "ThoiGianDiTau";

                var tongChoConLabel = new Label
                {
                    Style = (Style)Application.Current.Resources["SmallLight"],
                    LineBreakMode = LineBreakMode.NoWrap,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                var tongChoConBinding = new Binding();
                // Binds to the ready-made text property rather than a raw number, so the wording
                // of the seat count comes from the item, not from this template.
                tongChoConBinding.Path = "TongChoConText";

                var hr = new BoxView
                {
                    Color = SeparatorColor,
                    HeightRequest = 1,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                var tenGaDenLabel = new Label
                {
                    Style = (Style)Application.Current.Resources["MedReg"],
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                var tenGaDenBinding = new Binding();
                tenGaDenBinding.Path = "TenGaDen";

                var rightArrow = new Label
                {
                    Text = "\uf054",
                    FontSize = 14,
                    FontFamily = GetResource<string>("FontAwesomeSolid"),
                    TextColor = ArrowColor,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,                        
                };

                // [Set visual properties or bind them to properties defined in the view model]
                cachedImage.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, imageBinding);
                cachedImage.HorizontalOptions = LayoutOptions.FillAndExpand;
                cachedImage.VerticalOptions = LayoutOptions.FillAndExpand;
                cachedImage.Aspect = Aspect.Fill;

                cachedImage.SetValue(Grid.RowProperty, 0);
                cachedImage.SetValue(Grid.ColumnProperty, 0);
                cachedImage.SetValue(Grid.RowSpanProperty, 3);

                maTauLabel.SetValue(Grid.RowProperty, 0);
                maTauLabel.SetValue(Grid.ColumnProperty, 0);
                // The code label shares cell 0,0 and its three-row span with the picture so the
                // text lies over the image; it is added to the grid after the image, so it draws
                // on top.
                maTauLabel.SetValue(Grid.RowSpanProperty, 3);
                maTauLabel.SetBinding(Label.TextProperty, maTauBinding);
                maTauLabel.Margin = new Thickness(0, 0, 0, 5);
                maTauLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                maTauLabel.VerticalOptions = LayoutOptions.FillAndExpand;
                maTauLabel.VerticalTextAlignment = TextAlignment.Center;
                maTauLabel.HorizontalTextAlignment = TextAlignment.Center;
                maTauLabel.FontAttributes = FontAttributes.Bold;

                gioDiLabel.SetValue(Grid.RowProperty, 0);
                gioDiLabel.SetValue(Grid.ColumnProperty, 1);
                gioDiLabel.SetBinding(Label.TextProperty, gioDiBinding);
                gioDiLabel.HorizontalTextAlignment = TextAlignment.Center;
                gioDiLabel.VerticalTextAlignment = TextAlignment.Center;

                ngayDiLabel.SetValue(Grid.RowProperty, 1);
                ngayDiLabel.SetValue(Grid.ColumnProperty, 1);
                ngayDiLabel.SetBinding(Label.TextProperty, ngayDiBinding);
                ngayDiLabel.HorizontalTextAlignment = TextAlignment.Center;
                ngayDiLabel.VerticalTextAlignment = TextAlignment.Center;

                gioDenLabel.SetValue(Grid.RowProperty, 0);
                gioDenLabel.SetValue(Grid.ColumnProperty, 3);
                gioDenLabel.SetBinding(Label.TextProperty, gioDenBinding);
                gioDenLabel.HorizontalTextAlignment = TextAlignment.Center;
                gioDenLabel.VerticalTextAlignment = TextAlignment.Center;

                ngayDenLabel.SetValue(Grid.RowProperty, 1);
                ngayDenLabel.SetValue(Grid.ColumnProperty, 3);
                ngayDenLabel.SetBinding(Label.TextProperty, ngayDenBinding);
                ngayDenLabel.HorizontalTextAlignment = TextAlignment.Center;
                ngayDenLabel.VerticalTextAlignment = TextAlignment.Center;

                middleLayout.Children.Add(thoiGianDiTauLabel);
                thoiGianDiTauLabel.SetBinding(Label.TextProperty, thoiGianDiTauBinding);

                middleLayout.Children.Add(hr);

                middleLayout.Children.Add(tongChoConLabel);
                tongChoConLabel.SetBinding(Label.TextProperty, tongChoConBinding);

                middleLayout.SetValue(StackLayout.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                middleLayout.SetValue(Grid.RowProperty, 0);
                middleLayout.SetValue(Grid.ColumnProperty, 2);
                // The middle stack spans rows 0 to 2 so the travel time, divider line and seat
                // count stay centred vertically between the two time columns.
                middleLayout.SetValue(Grid.RowSpanProperty, 3);
                middleLayout.VerticalOptions = LayoutOptions.CenterAndExpand;

                tenGaDiLabel.SetValue(Grid.RowProperty, 2);
                tenGaDiLabel.SetValue(Grid.ColumnProperty, 1);
                tenGaDiLabel.SetBinding(Label.TextProperty, tenGaDiBinding);


                tenGaDenLabel.SetValue(Grid.RowProperty, 2);
                tenGaDenLabel.SetValue(Grid.ColumnProperty, 3);
                tenGaDenLabel.SetBinding(Label.TextProperty, tenGaDenBinding);


                // These calls set the same font size, font family, colour and alignment that the
                // initializer above already gave, so changing only one of the two places has no
                // visible effect.
                rightArrow.SetValue(Label.FontSizeProperty, 14);
                rightArrow.SetValue(Label.FontFamilyProperty, Application.Current.Resources["FontAwesomeSolid"]);
                rightArrow.SetValue(Label.TextColorProperty, ArrowColor);
                rightArrow.SetValue(Label.HorizontalOptionsProperty, LayoutOptions.End);
                rightArrow.SetValue(Label.VerticalOptionsProperty, LayoutOptions.Center);
                rightArrow.SetValue(Grid.RowProperty, 0);
                rightArrow.SetValue(Grid.ColumnProperty, 4);
                rightArrow.SetValue(Grid.RowSpanProperty, 3);


                var grid = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowDefinitions = { rowDefinition1, rowDefinition2, rowDefinition3, rowDefinition4 },
                    ColumnDefinitions = { columnDefinition1, columnDefinition2, columnDefinition3, columnDefinition4, columnDefinition5 },

                    RowSpacing = 0
                };

                // Heights 25 + 20 + 25 + 1 give a fixed 71-unit grid. Rows 0 to 2 carry the
                // content and the 1-unit fourth row is left empty, so no element spans into it.
                rowDefinition1.SetValue(RowDefinition.HeightProperty, new GridLengthTypeConverter().ConvertFromInvariantString("25"));
                rowDefinition2.SetValue(RowDefinition.HeightProperty, new GridLengthTypeConverter().ConvertFromInvariantString("20"));
                rowDefinition3.SetValue(RowDefinition.HeightProperty, new GridLengthTypeConverter().ConvertFromInvariantString("25"));
                rowDefinition4.SetValue(RowDefinition.HeightProperty, new GridLengthTypeConverter().ConvertFromInvariantString("1"));

                // Column 0 is a fixed 65 wide for the picture and column 4 a fixed 10 for the
                // arrow. The three "*" columns share what is left equally; on a 340-wide grid, for
                // example, each gets (340 − 75) / 3 ≈ 88.
                columnDefinition1.SetValue(ColumnDefinition.WidthProperty, new GridLengthTypeConverter().ConvertFromInvariantString("65"));
                columnDefinition2.SetValue(ColumnDefinition.WidthProperty, new GridLengthTypeConverter().ConvertFromInvariantString("*"));
                columnDefinition3.SetValue(ColumnDefinition.WidthProperty, new GridLengthTypeConverter().ConvertFromInvariantString("*"));
                columnDefinition4.SetValue(ColumnDefinition.WidthProperty, new GridLengthTypeConverter().ConvertFromInvariantString("*"));
                // The arrow is set to LayoutOptions.End inside this 10-wide column, so it stays
                // against the right edge.
                columnDefinition5.SetValue(ColumnDefinition.WidthProperty, new GridLengthTypeConverter().ConvertFromInvariantString("10"));

                // The order of adding sets the drawing order within shared cells; the image must
                // be added before the train code label or the label would be hidden behind it.
                grid.Children.Add(cachedImage);
                grid.Children.Add(maTauLabel);
                grid.Children.Add(gioDiLabel);
                grid.Children.Add(gioDenLabel);
                grid.Children.Add(ngayDiLabel);
                grid.Children.Add(ngayDenLabel);
                grid.Children.Add(middleLayout);
                grid.Children.Add(tenGaDiLabel);
                grid.Children.Add(tenGaDenLabel);
                grid.Children.Add(rightArrow);

                // The white stack sits inside the frame so the card background stays white
                // whatever colour the frame has.
                StackLayout cardLayout = new StackLayout()
                { BackgroundColor = Color.White,
                   
                };
                cardLayout.Children.Add(grid);

                Frame frame = new Frame()
                {
                    Content = cardLayout,
                    CornerRadius = 5,
                    HasShadow = false,
                    Margin = new Thickness(10,5,10,5),
                    Padding = new Thickness(7),
                };
                // The frame's IsEnabled follows the item's IsEnabled property, so an item can make
                // its card unresponsive to input.
                frame.SetBinding(Frame.IsEnabledProperty, new Binding("IsEnabled"));
                ViewCell viewCell = new ViewCell
                {
                    View = frame
                };                    

               
                // The same visuals are built again for each call; nothing is shared between cards
                // except the bindings' paths.
                return viewCell;
            }
        }
    }
}
