/*
 * Builds the return-ticket popup's view tree in code rather than XAML. It stacks a title, three
 * info rows, a column header, the ticket list, a totals row, a message box and a close button.
 * Text comes from translation keys, and styles come from application resources.
 */
using Infra.Common.Form.Controls;
using Infra.Common.Form.Core;
using Infra.Common.Form.Helpers;
using MonkeyCache.FileStore;
using GarsaTec.Common;
using GarsaTec.Common.Helpers;
using GarsaTec.Common.Models;
using GarsaTec.CheckOut;
using Newtonsoft.Json;
using Plugin.Toast;
using Prism.Mvvm;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.MyTicket.Controls.Popups
{
    public partial class ChungTuTraVePopup : PopupPage
    {
        private void InitializeComponent()
        {
            chungtutrave = this;
            SetValue(ViewModelLocator.AutowireViewModelProperty, true);
            IsAnimationEnabled = true;

            var separatorColor = Color.FromHex("#F0F0F0");

            lblMaBBTraVe = new Span { Style = GetStyle("MedBold") };
            lblNguoiTra = new Span { Style = GetStyle("MedBold") };
            lblNgayTra = new Span { Style = GetStyle("MedBold") };

            var infoGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1) },
                    new RowDefinition { Height = new GridLength(30) },
                    new RowDefinition { Height = new GridLength(1) },
                    new RowDefinition { Height = new GridLength(30) },
                    new RowDefinition { Height = new GridLength(1) },
                    new RowDefinition { Height = new GridLength(30) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            infoGrid.Children.Add(new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = GetStyle("SmallLight"),
                VerticalTextAlignment = TextAlignment.Center,
                FormattedText = new FormattedString
                {
                    Spans =
                    {
                        new Span { Text = Translate("License_code") },
                        new Span { Text = " :" },
                        lblMaBBTraVe
                    }
                }
            }, 0, 1);
            infoGrid.Children.Add(new BoxView
            {
                Color = separatorColor,
                HeightRequest = 1,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            }, 0, 2);
            infoGrid.Children.Add(new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = GetStyle("SmallLight"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FormattedText = new FormattedString
                {
                    Spans =
                    {
                        new Span { Text = Translate("Ticket_returner") },
                        new Span { Text = ": " },
                        lblNguoiTra
                    }
                }
            }, 0, 3);
            infoGrid.Children.Add(new BoxView
            {
                Color = separatorColor,
                HeightRequest = 1,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            }, 0, 4);
            infoGrid.Children.Add(new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = GetStyle("SmallLight"),
                VerticalTextAlignment = TextAlignment.Center,
                FormattedText = new FormattedString
                {
                    Spans =
                    {
                        new Span { Text = Translate("Execution_time") },
                        new Span { Text = ": " },
                        lblNgayTra
                    }
                }
            }, 0, 5);

            lblThongTinTraVe = new Label
            {
                Style = GetStyle("MedBold"),
                Margin = new Thickness(0, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start
            };

            var headerGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(30) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(50) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(65) },
                    new ColumnDefinition { Width = new GridLength(65) },
                    new ColumnDefinition { Width = new GridLength(65) }
                }
            };
            headerGrid.Children.Add(CreateHeaderLabel("Ticket_gates"), 0, 0);
            headerGrid.Children.Add(CreateHeaderLabel("Ticket_payment_info"), 1, 0);
            headerGrid.Children.Add(CreateHeaderLabel("Ticket_monney"), 2, 0);
            headerGrid.Children.Add(CreateHeaderLabel("Fee_return_ticket"), 3, 0);
            headerGrid.Children.Add(CreateHeaderLabel("Return_monney_ticket"), 4, 0);

            lvVeTra = new ListView
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.Default,
                Margin = new Thickness(0, 5, 0, 0),
                VerticalOptions = LayoutOptions.StartAndExpand,
                ItemTemplate = new DataTemplate(new ChungTuItemTemplate().LoadDataTemplate)
            };
            lvVeTra.ItemTapped += ListView_ItemTapped;
            lvVeTra.ItemSelected += ListView_ItemSelected;

            var body = new StackLayout
            {
                Margin = new Thickness(5),
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                Children =
                {
                    new Label
                    {
                        Text = Translate("Return_ticket_license"),
                        Style = GetStyle("LargeBold"),
                        Margin = new Thickness(5, 10),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center
                    },
                    new BoxView
                    {
                        Margin = new Thickness(0),
                        Color = separatorColor,
                        HeightRequest = 1,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    },
                    infoGrid,
                    lblThongTinTraVe,
                    headerGrid,
                    lvVeTra
                }
            };

            lblTongTien = CreateTotalLabel();
            lblTongLePhi = CreateTotalLabel();
            lblTongTienTra = CreateTotalLabel();

            var totalGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                ColumnSpacing = 0,
                Margin = new Thickness(5),
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(30) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(50) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(65) },
                    new ColumnDefinition { Width = new GridLength(65) },
                    new ColumnDefinition { Width = new GridLength(65) }
                }
            };
            totalGrid.Children.Add(new Label
            {
                Text = Translate("Sum"),
                Style = GetStyle("MedBold"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start
            }, 0, 2, 0, 1);
            totalGrid.Children.Add(lblTongTien, 2, 0);
            totalGrid.Children.Add(lblTongLePhi, 3, 0);
            totalGrid.Children.Add(lblTongTienTra, 4, 0);

            lblThongBao = new Label
            {
                Padding = new Thickness(5),
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.FromHex("#3A87AD"),
                Style = GetStyle("MedLight")
            };

            var messageFrame = new Frame
            {
                HasShadow = false,
                BackgroundColor = Color.FromHex("#D9EDF7"),
                Padding = new Thickness(5),
                Margin = new Thickness(5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = 5,
                Content = lblThongBao
            };

            var closeButton = new Button
            {
                BackgroundColor = Color.FromHex("#2FA4E7"),
                Text = Translate("Close"),
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            closeButton.Clicked += ImageButton_Clicked;

            var buttonBar = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(0),
                HeightRequest = 40,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.End,
                Children = { closeButton }
            };

            Content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(0),
                Spacing = 0,
                Children = { body, totalGrid, messageFrame, buttonBar }
            };
        }

        private static Label CreateHeaderLabel(string key)
        {
            return new Label
            {
                Text = Translate(key),
                Style = GetStyle("SmallBold"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
        }

        private static Label CreateTotalLabel()
        {
            return new Label
            {
                Style = GetStyle("SmallBold"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End
            };
        }

        private static string Translate(string key)
        {
            // ProvideValue is called with no service provider.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private static Style GetStyle(string key)
        {
            // The resource dictionary indexer throws if the key is missing.
            return (Style)Application.Current.Resources[key];
        }
    }
}
