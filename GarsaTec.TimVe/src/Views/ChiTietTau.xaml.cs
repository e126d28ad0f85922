/*
 * Builds the train-detail page's held-seat list, whose cards are made in code instead of XAML. The
 * constructor attaches a template factory to dsVeXin. Each card shows a coach image, a corner icon
 * and two two-line labels for the coach and seat numbers, bound to the seat item. Tapping a card
 * runs the page view model's NhaVeCommand with that seat. Label titles are translated through
 * TranslateExtension, and the icon font is looked up in the page resources before the application
 * resources.
 */
using System;
using FFImageLoading.Forms;
using Infra.Common;
using Infra.Common.Form.Helpers;
using GarsaTec.Common.TimVe.Model;
using GarsaTec.TimVe.Cells.SoDoToa;
using GarsaTec.TimVe.Interfaces.Services;
using GarsaTec.TimVe.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.TimVe.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChiTietTau : ContentPage
    {
        public ChiTietTau()
        {
            // InitializeComponent has to run first, because dsVeXin is only created by it and must
            // exist before its template is set.
            InitializeComponent();
            // The held-seat cards are built in code, one per seat of DanhSachVeXin.
            BindableLayout.SetItemTemplate(dsVeXin, new DataTemplate(LoadVeXinTemplate));
        }

        /// <summary>
        /// DataTemplate calls this once per item, so each card gets a new view tree and no controls
        /// are shared between cards; the layout then sets the card's BindingContext to its item.
        /// </summary>
        private View LoadVeXinTemplate()
        {
            var veXinLayout = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(0, 0, 5, 0)
            };

            var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // The source is the page itself, so the path reaches the page's view model, while the
            // card's own BindingContext is the held seat.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.NhaVeCommand", source: this));
            // Passes the whole held seat to the command, so the handler knows which card was
            // tapped.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            veXinLayout.GestureRecognizers.Add(tapGesture);

            var veXinGrid = new Grid();
            // There is one 45-unit row with columns of 27 and 25. The image and the icon span both
            // columns, and 27 + 25 = 52 matches the image's WidthRequest. The coach label sits in
            // column 0 and the seat label in column 1.
            veXinGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(45) });
            veXinGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(27) });
            veXinGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25) });

            var toaImage = new CachedImage
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFill,
                HeightRequest = 45,
                WidthRequest = 52,
                Source = ImageSource.FromFile("toa_cho")
            };
            Grid.SetRow(toaImage, 0);
            Grid.SetColumn(toaImage, 0);
            Grid.SetColumnSpan(toaImage, 2);
            veXinGrid.Children.Add(toaImage);

            var iconLabel = new Label
            {
                Text = "\uF057",
                FontSize = 11,
                FontFamily = FindStringResource("FontAwesomeSolid"),
                TextColor = Color.FromHex("#CCCCCC"),
                Margin = new Thickness(0, -3, -3, 0),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(iconLabel, 0);
            Grid.SetColumn(iconLabel, 0);
            Grid.SetColumnSpan(iconLabel, 2);
            veXinGrid.Children.Add(iconLabel);

            // The bottom margin of 10 lifts the text above the image's lower edge; the seat label
            // also keeps 5 units from the right edge.
            var toaSoLabel = CreateInfoLabel("Coach", "ToaSo", new Thickness(0, 0, 0, 10));
            Grid.SetRow(toaSoLabel, 0);
            Grid.SetColumn(toaSoLabel, 0);
            veXinGrid.Children.Add(toaSoLabel);

            var choSoLabel = CreateInfoLabel("Seat", "ChoSoText", new Thickness(0, 0, 5, 10));
            Grid.SetRow(choSoLabel, 0);
            Grid.SetColumn(choSoLabel, 1);
            veXinGrid.Children.Add(choSoLabel);

            veXinLayout.Children.Add(veXinGrid);
            return veXinLayout;
        }

        /// <summary>
        /// Returns a label with a small grey title, a line break and a larger dark value span bound
        /// to valuePath on the card's item.
        /// </summary>
        private Label CreateInfoLabel(string titleKey, string valuePath, Thickness margin)
        {
            var label = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = margin
            };
            // The binding has no source, so IsShowContent is read from the card's BindingContext;
            // while it is false, both info labels are hidden but the image and icon stay.
            label.SetBinding(IsVisibleProperty, new Binding("IsShowContent"));

            var formatted = new FormattedString();
            formatted.Spans.Add(new Span
            {
                Text = Translate(titleKey),
                TextColor = Color.FromHex("#9B9B9B"),
                FontSize = 8
            });
            // This newline span puts the value on its own line under the title.
            formatted.Spans.Add(new Span { Text = "\n" });

            var valueSpan = new Span
            {
                FontSize = 12,
                TextColor = Color.FromHex("#4A4A4A")
            };
            valueSpan.SetBinding(Span.TextProperty, new Binding(valuePath));
            formatted.Spans.Add(valueSpan);

            label.FormattedText = formatted;
            return label;
        }

        private static string Translate(string key)
        {
            // The markup extension is called directly and its result is cast to string. The title
            // is therefore a fixed text taken when the card is built, not a live binding.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private string FindStringResource(string key)
        {
            // A key defined on the page takes precedence over the same key in the application
            // resources.
            if (Resources == null || !Resources.TryGetValue(key, out var value))
                value = Application.Current.Resources[key];
            // A resource written as OnPlatform (the icon font) holds one value per platform; its
            // conversion picks the value of this one.
            return value is OnPlatform<string> onPlatform ? onPlatform : (string)value;
        }
    }
}
