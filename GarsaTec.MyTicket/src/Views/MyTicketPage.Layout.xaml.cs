/*
 * Builds the ticket page's whole view tree in code: a title banner, a three-tab bar, and a content
 * area with an empty-state panel and three booking lists. Every binding path is resolved against
 * the page's binding context, so that object must expose the named texts, colors, flags, lists and
 * commands. Each tab's command, its indicator color and the matching list's IsActive flag share
 * one BookingCode* prefix, so switching tabs is driven entirely by those bound values. The static
 * helpers create one tab cell, divider or indicator at a given grid column, and CreateBookingList
 * builds each list.
 */
using System;
using Prism.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using Infra.Common.Form.Helpers;
using GarsaTec.MyTicket.ViewModels;

namespace GarsaTec.MyTicket.Views
{
    public partial class MyTicketPage : Infra.Common.Views.ChildContentPage
    {
        /// <summary>
        /// Builds the layout top to bottom and assigns it to Content only at the end, so the page
        /// shows nothing until the root is complete.
        /// </summary>
        private void InitializeComponent()
        {
            var primaryColor = Color.FromRgb(47, 164, 231);
            var lightGrayColor = Color.FromRgb(240, 240, 240);
            var dividerColor = Color.FromRgb(204, 208, 212);

            cov = this;
            BackgroundColor = primaryColor;

            var root = new StackLayout
            {
                BackgroundColor = lightGrayColor,
                Spacing = 0,
                Orientation = StackOrientation.Vertical
            };

            // Banner
            var banner = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 5),
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = primaryColor,
                Spacing = 0
            };
            var title = new Label
            {
                Style = GetResourceStyle("LargeBold"),
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.Transparent
            };
            title.SetBinding(Label.TextProperty, "TitleBannerTranslate");
            banner.Children.Add(title);
            root.Children.Add(banner);

            // Tabs
            var tabBar = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0),
                Spacing = 0,
                BackgroundColor = Color.White
            };
            var tabGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            tabGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(45) });
            tabGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(4) });
            tabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            tabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
            tabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            tabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
            tabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            tabGrid.Children.Add(CreateTab("TapAllCommand", "BookingCodeAll.Text", 0, false));
            tabGrid.Children.Add(CreateTab("TapVeChuaThanhToanCommand", "BookingCodeChuaTT.Text", 2, true));
            tabGrid.Children.Add(CreateTab("TapVeChuaDiCommand", "BookingCodeChuaDi.Text", 4, false));

            tabGrid.Children.Add(CreateTabDivider(dividerColor, 1));
            tabGrid.Children.Add(CreateTabDivider(dividerColor, 3));

            tabGrid.Children.Add(CreateTabIndicator("BookingCodeAll.Background", 0));
            tabGrid.Children.Add(CreateTabIndicator("BookingCodeChuaTT.Background", 2));
            tabGrid.Children.Add(CreateTabIndicator("BookingCodeChuaDi.Background", 4));

            tabBar.Children.Add(tabGrid);
            tabBar.Children.Add(new BoxView
            {
                Margin = new Thickness(0, 0, 0, 0),
                Color = lightGrayColor,
                HeightRequest = 1,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            });
            root.Children.Add(tabBar);

            // Content
            var content = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Margin = new Thickness(0),
                BackgroundColor = lightGrayColor
            };

            var emptyState = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 150, 10, 5)
            };
            emptyState.SetBinding(VisualElement.IsVisibleProperty, "IsNotShowDanhSach");

            var emptyImage = new CachedImage
            {
                Source = ImageSource.FromFile("chua_co_ve"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 150,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFit
            };
            Grid.SetRow(emptyImage, 0);
            Grid.SetColumn(emptyImage, 0);
            Grid.SetRowSpan(emptyImage, 3);
            emptyState.Children.Add(emptyImage);

            var emptyLabel = new Label
            {
                Style = GetResourceStyle("MedReg"),
                TextColor = primaryColor,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.Transparent
            };
            emptyLabel.SetBinding(Label.TextProperty, "ThongBaoText");
            emptyState.Children.Add(emptyLabel);
            content.Children.Add(emptyState);

            content.Children.Add(CreateBookingList("BookingCodeAll.IsActive", "DanhSachBooking", LoadBookingTemplate, lightGrayColor));
            content.Children.Add(CreateBookingList("BookingCodeChuaTT.IsActive", "DanhSachBookingChuaTT", LoadBookingChuaTTTemplate, lightGrayColor));
            content.Children.Add(CreateBookingList("BookingCodeChuaDi.IsActive", "DanhSachBookingChuaDi", LoadBookingChuaDiTemplate, lightGrayColor));

            root.Children.Add(content);
            Content = root;
        }

        private static Style GetResourceStyle(string key)
        {
            return (Style)Application.Current.Resources[key];
        }

        /// <summary>
        /// Places the tab in row 0 at the given column and binds a single tap to the command path,
        /// always passing "gadi" as the parameter.
        /// </summary>
        private static View CreateTab(string commandPath, string textPath, int column, bool wrapText)
        {
            var tab = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(tab, 0);
            Grid.SetColumn(tab, column);

            var tap = new TapGestureRecognizer
            {
                CommandParameter = "gadi",
                NumberOfTapsRequired = 1
            };
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            tab.GestureRecognizers.Add(tap);

            var label = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Style = GetResourceStyle("MedBold"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            if (wrapText)
            {
                label.LineBreakMode = LineBreakMode.WordWrap;
                label.Margin = new Thickness(5, 0);
            }
            label.SetBinding(Label.TextProperty, textPath);
            tab.Children.Add(label);
            return tab;
        }

        private static View CreateTabDivider(Color color, int column)
        {
            var divider = new BoxView
            {
                Color = color,
                WidthRequest = 1,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0)
            };
            Grid.SetRow(divider, 0);
            Grid.SetColumn(divider, column);
            return divider;
        }

        /// <summary>
        /// Sits in the 4-unit row 1 under its tab; its color comes from the bound path, so the
        /// active tab can show a colored bar and the others a different one.
        /// </summary>
        private static View CreateTabIndicator(string colorPath, int column)
        {
            var indicator = new BoxView
            {
                HeightRequest = 4,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            indicator.SetBinding(BoxView.ColorProperty, colorPath);
            Grid.SetRow(indicator, 1);
            Grid.SetColumn(indicator, column);
            return indicator;
        }

        /// <summary>
        /// All three lists get the same handlers and load-more command and differ only in
        /// visibility flag, item source and template.
        /// </summary>
        private ListView CreateBookingList(string isVisiblePath, string itemsSourcePath, Func<object> loadTemplate, Color backgroundColor)
        {
            var listView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                HeightRequest = 1000000,
                HasUnevenRows = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = backgroundColor,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalScrollBarVisibility = ScrollBarVisibility.Always,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never
            };
            listView.SetBinding(VisualElement.IsVisibleProperty, isVisiblePath);
            listView.ItemTapped += ListView_ItemTapped;
            listView.ItemSelected += ListView_ItemSelected;
            listView.SetBinding(ListView.ItemsSourceProperty, itemsSourcePath);

            // On each ItemAppearing, the item that appeared is passed to LoadMoreCommand, letting
            // the binding context fetch more rows as the list scrolls.
            var loadMore = new EventToCommandBehavior
            {
                EventArgsParameterPath = "Item",
                EventName = "ItemAppearing"
            };
            loadMore.SetBinding(EventToCommandBehavior.CommandProperty, "LoadMoreCommand");
            listView.Behaviors.Add(loadMore);

            // The template calls loadTemplate each time a new cell view is needed.
            listView.ItemTemplate = new DataTemplate(loadTemplate);

            var footer = new Grid { Padding = new Thickness(8) };
            // The "Loading" text is translated once when the list is built; only its visibility
            // follows IsBusy.
            var loadingLabel = new Label
            {
                Text = (string)new TranslateExtension { Text = "Loading" }.ProvideValue(null),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            loadingLabel.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            footer.Children.Add(loadingLabel);
            listView.Footer = footer;

            return listView;
        }
    }
}
