/*
 * Builds a page's element tree in code: a header whose back tap binds GoBackCommand, a scrolling
 * list of online methods drawn by a row template, a pay-later card, and a confirm button.
 */
using System;
using FFImageLoading.Forms;
using Infra.Common.Form.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;


namespace GarsaTec.CheckOut.Views
{
    public partial class PhuongThucThanhToan : ContentPage
    {
        private static string Translate(string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private static Style GetStyle(string key)
        {
            return (Style)Xamarin.Forms.Application.Current.Resources[key];
        }

        /// <summary>
        /// cov is set first because the pay-later tap binds its command through cov's
        /// BindingContext.
        /// </summary>
        private void InitializeComponent()
        {
            cov = this;
            var nameScope = Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("cov", this);
            On<iOS>().SetUseSafeArea(true);
            BackgroundColor = Color.FromHex("#2FA4E7");

            var rootLayout = new StackLayout
            {
                BackgroundColor = Color.FromHex("#F0F0F0"),
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Margin = new Thickness(0, 0, 0, -35),
                Padding = new Thickness(0, 0, 0, 35)
            };

            // Header
            var headerGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Start,
                RowSpacing = 0,
                ColumnSpacing = 0,
                Margin = new Thickness(0),
                BackgroundColor = Color.FromHex("#2FA4E7")
            };
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100, GridUnitType.Star) });

            var backLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            Grid.SetColumn(backLayout, 0);
            Grid.SetRow(backLayout, 0);
            var backTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            backTap.SetBinding(TapGestureRecognizer.CommandProperty, "GoBackCommand");
            backLayout.GestureRecognizers.Add(backTap);
            var backIcon = new Label
            {
                Text = "\uF053",
                FontSize = 20,
                FontFamily = (OnPlatform<string>)Xamarin.Forms.Application.Current.Resources["FontAwesomeSolid"],
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            backLayout.Children.Add(backIcon);
            headerGrid.Children.Add(backLayout);

            var titleLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                Spacing = 0
            };
            Grid.SetColumn(titleLayout, 1);
            Grid.SetRow(titleLayout, 0);
            var titleLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                Style = GetStyle("LargeBold"),
                TextColor = Color.White,
                BackgroundColor = Color.Transparent,
                Text = Translate("Payment_method")
            };
            titleLayout.Children.Add(titleLabel);
            headerGrid.Children.Add(titleLayout);
            rootLayout.Children.Add(headerGrid);

            // Content
            var scrollView = new Xamarin.Forms.ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var contentLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.White,
                Spacing = 0,
                Margin = new Thickness(0)
            };

            contentLayout.Children.Add(new BoxView
            {
                Margin = new Thickness(0, 0, 0, 5),
                Color = Color.FromHex("#F0F0F0"),
                HeightRequest = 10,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            });

            // Online payment
            contentLayout.Children.Add(new Label
            {
                Text = Translate("Online_payment"),
                HorizontalTextAlignment = TextAlignment.Start,
                Style = GetStyle("LargeBold"),
                Margin = new Thickness(5, 5, 5, 5),
                FontSize = 16
            });

            var onlineText = new FormattedString();
            onlineText.Spans.Add(new Span { Text = Translate("Pay_now_and_get_tickets_online") });
            onlineText.Spans.Add(new Span { Text = "\n" });
            onlineText.Spans.Add(new Span { Text = Translate("When_you_pay_the_ticket_you_will_receive_a_refund_to_your_account") });
            onlineText.Spans.Add(new Span { Text = "\n" });
            onlineText.Spans.Add(new Span { Text = Translate("You_have_10_minutes_to_operate_the_payment_gateway") });
            contentLayout.Children.Add(new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = GetStyle("SmallLight"),
                Margin = new Thickness(5, 5, 5, 10),
                FormattedText = onlineText
            });

            var paymentListLayout = new StackLayout
            {
                Margin = new Thickness(5, 0, 5, 0),
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                Spacing = 0
            };
            paymentListLayout.SetBinding(BindableLayout.ItemsSourceProperty, "DSPhuongThucThanhToanTrucTuyen");
            var itemTemplateLoader = new PaymentMethodRowTemplate { root = this };
            var itemTemplate = new DataTemplate(itemTemplateLoader.LoadDataTemplate);
            itemTemplateLoader.parentValues = new object[] { itemTemplate, paymentListLayout, contentLayout, scrollView, rootLayout, this };
            BindableLayout.SetItemTemplate(paymentListLayout, itemTemplate);
            contentLayout.Children.Add(paymentListLayout);

            contentLayout.Children.Add(new BoxView
            {
                Margin = new Thickness(5, 5, 5, 5),
                Color = Color.FromHex("#F0F0F0"),
                HeightRequest = 10,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            });

            // Payment later
            contentLayout.Children.Add(new Label
            {
                Text = Translate("Payment_later"),
                HorizontalTextAlignment = TextAlignment.Start,
                Style = GetStyle("LargeBold"),
                Margin = new Thickness(5, 5, 5, 5),
                FontSize = 16
            });

            var laterText = new FormattedString();
            laterText.Spans.Add(new Span { Text = Translate("Temporarily_hold_tickets") });
            laterText.Spans.Add(new Span { Text = "\n" });
            laterText.Spans.Add(new Span { Text = Translate("Use_payment_code") });
            laterText.Spans.Add(new Span { Text = "\n" });
            laterText.Spans.Add(new Span { Text = Translate("When_you_return_tickets_you_will_receive_cash_at_the_counter") });
            laterText.Spans.Add(new Span { Text = "\n" });
            laterText.Spans.Add(new Span { Text = Translate("You_have") });
            laterText.Spans.Add(new Span { Text = " " });
            var holdHoursSpan = new Span();
            holdHoursSpan.SetBinding(Span.TextProperty, "Lock_TS");
            laterText.Spans.Add(holdHoursSpan);
            laterText.Spans.Add(new Span { Text = " " });
            laterText.Spans.Add(new Span { Text = Translate("hours_to_wait_for_payment") });
            contentLayout.Children.Add(new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = GetStyle("SmallLight"),
                Margin = new Thickness(5, 5, 5, 10),
                FormattedText = laterText
            });

            contentLayout.Children.Add(new BoxView
            {
                Margin = new Thickness(5, 5, 5, 0),
                Color = Color.FromHex("#C2E8FF"),
                HeightRequest = 1,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            });

            var payLaterFrame = new Frame
            {
                Padding = new Thickness(0),
                CornerRadius = 0,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HasShadow = false,
                Margin = new Thickness(5, 0)
            };
            payLaterFrame.SetBinding(Xamarin.Forms.VisualElement.BackgroundColorProperty, "PhuongThucTTTraSau.BackGroundColor");
            var payLaterTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            payLaterTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.TapThanhToanTraSauCommand", source: cov));
            payLaterTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "PhuongThucTTTraSau");
            payLaterFrame.GestureRecognizers.Add(payLaterTap);

            var payLaterGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(5)
            };
            payLaterGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            payLaterGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            payLaterGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            payLaterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            payLaterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var payLaterIcon = new CachedImage
            {
                WidthRequest = 80,
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(5),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(payLaterIcon, 0);
            Grid.SetColumn(payLaterIcon, 0);
            Grid.SetRowSpan(payLaterIcon, 2);
            payLaterIcon.SetBinding(CachedImage.SourceProperty, "IconPayLater");
            payLaterGrid.Children.Add(payLaterIcon);

            var payLaterTitle = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                Style = GetStyle("SmallBold"),
                TextColor = Color.FromHex("#6B89A5")
            };
            Grid.SetRow(payLaterTitle, 0);
            Grid.SetColumn(payLaterTitle, 1);
            payLaterTitle.SetBinding(Label.TextProperty, "PhuongThucTTTraSau.TieuDe");
            payLaterGrid.Children.Add(payLaterTitle);

            var payLaterDescription = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                Style = GetStyle("SmallReg")
            };
            Grid.SetRow(payLaterDescription, 1);
            Grid.SetColumn(payLaterDescription, 1);
            payLaterDescription.SetBinding(Label.TextProperty, "PhuongThucTTTraSau.MoTa");
            payLaterGrid.Children.Add(payLaterDescription);

            var warningText = new FormattedString();
            warningText.Spans.Add(new Span { Text = Translate("You_are_only_allowed_to_choose_to_pay_after_departure_time") });
            warningText.Spans.Add(new Span { Text = " " });
            var bookHoursSpan = new Span();
            bookHoursSpan.SetBinding(Span.TextProperty, "Book_TS");
            warningText.Spans.Add(bookHoursSpan);
            warningText.Spans.Add(new Span { Text = " " });
            warningText.Spans.Add(new Span { Text = Translate("hours_ please_choose_online_payment") });
            var warningLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                Style = GetStyle("SmallReg"),
                TextColor = Color.FromHex("#F06264"),
                FormattedText = warningText
            };
            Grid.SetRow(warningLabel, 2);
            Grid.SetColumn(warningLabel, 1);
            warningLabel.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, "IsVisibleCanhBao");
            payLaterGrid.Children.Add(warningLabel);

            payLaterFrame.Content = payLaterGrid;
            contentLayout.Children.Add(payLaterFrame);

            contentLayout.Children.Add(new BoxView
            {
                Margin = new Thickness(0, 0, 0, 5),
                Color = Color.FromHex("#F0F0F0"),
                HeightRequest = 10,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            });

            scrollView.Content = contentLayout;
            rootLayout.Children.Add(scrollView);

            // Footer
            var footerLayout = new StackLayout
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
                CornerRadius = 20,
                BackgroundColor = Color.FromHex("#2FA4E7"),
                HeightRequest = 40,
                Text = Translate("Confirm"),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = GetStyle("MedReg")
            };
            confirmButton.SetBinding(Button.CommandProperty, "OkCommand");
            footerLayout.Children.Add(confirmButton);
            rootLayout.Children.Add(footerLayout);

            Content = rootLayout;
        }
    }
}
