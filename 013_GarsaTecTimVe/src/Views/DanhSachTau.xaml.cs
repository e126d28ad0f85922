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
    
    
    public partial class DanhSachTau : global::Xamarin.Forms.ContentPage
    {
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
            return (T)Application.Current.Resources[key];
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
    }
}
