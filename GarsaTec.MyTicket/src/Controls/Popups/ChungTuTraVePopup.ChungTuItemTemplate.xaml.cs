/*
 * Builds in code the row layout for one returned-ticket entry: a single-row grid wrapped in a
 * ViewCell. The grid has a fixed 50-unit code column, a star-sized details column and three
 * 65-unit amount columns. Every label binds its text to a property of the row's binding context
 * and takes the "SmallReg" style as a dynamic resource. The private helpers create the amount
 * labels and the bound or literal spans that make up the multi-line details text.
 */
using Infra.Common.Form.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.MyTicket.Controls.Popups
{
    public partial class ChungTuTraVePopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        private sealed partial class ChungTuItemTemplate
        {
            internal object LoadDataTemplate()
            {
                var grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    ColumnSpacing = 0d,
                    Margin = new Thickness(5, 10)
                };
                // With one auto-height row, every child sits in row 0, so the cell's height
                // follows its tallest label.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The fixed widths total 50 + 3 × 65 = 245 units, and the star column gets
                // whatever width remains, so only the details column shrinks on narrow screens.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65) });

                var maCvLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(maCvLabel, 0);
                Grid.SetColumn(maCvLabel, 0);
                maCvLabel.SetBinding(Label.TextProperty, "MaCV");
                maCvLabel.SetDynamicResource(VisualElement.StyleProperty, "SmallReg");
                grid.Children.Add(maCvLabel);

                // The details text has four lines: train code and departure time; coach and seat;
                // departure and arrival station names; ticket code. Captions come from Translate,
                // and separators and line breaks are literal spans.
                var thongTinVe = new FormattedString();
                thongTinVe.Spans.Add(BoundSpan("MacTau"));
                thongTinVe.Spans.Add(TextSpan(" "));
                // The format prints the value as day/month/year and 24-hour time. Its own leading
                // space follows the literal space span before it.
                thongTinVe.Spans.Add(BoundSpan("NgayXP", " {0:dd/MM/yyyy HH:mm}"));
                thongTinVe.Spans.Add(TextSpan("\n"));
                thongTinVe.Spans.Add(TextSpan(Translate("Coach")));
                thongTinVe.Spans.Add(TextSpan(" : "));
                thongTinVe.Spans.Add(BoundSpan("ToaSo"));
                thongTinVe.Spans.Add(TextSpan(" "));
                thongTinVe.Spans.Add(TextSpan(Translate("Seat")));
                thongTinVe.Spans.Add(TextSpan(" : "));
                thongTinVe.Spans.Add(BoundSpan("ChoSo"));
                thongTinVe.Spans.Add(TextSpan("\n"));
                thongTinVe.Spans.Add(BoundSpan("TenGaDi"));
                thongTinVe.Spans.Add(TextSpan(" - "));
                thongTinVe.Spans.Add(BoundSpan("TenGaDen"));
                thongTinVe.Spans.Add(TextSpan("\n"));
                thongTinVe.Spans.Add(TextSpan(Translate("Ticket_code")));
                thongTinVe.Spans.Add(TextSpan(" : "));
                thongTinVe.Spans.Add(BoundSpan("TicketID"));

                var thongTinVeLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    FormattedText = thongTinVe
                };
                Grid.SetRow(thongTinVeLabel, 0);
                Grid.SetColumn(thongTinVeLabel, 1);
                thongTinVeLabel.SetDynamicResource(VisualElement.StyleProperty, "SmallReg");
                grid.Children.Add(thongTinVeLabel);

                // The amount columns 2, 3 and 4 bind to text properties, so any number formatting
                // comes from the bound object, not from this template.
                grid.Children.Add(AmountLabel("TienThuText", 2));
                grid.Children.Add(AmountLabel("LePhiText", 3));
                grid.Children.Add(AmountLabel("TienTraText", 4));

                return new ViewCell { View = grid };
            }

            /// <summary>
            /// All amount columns share this shape and are end-aligned, so figures line up on the
            /// right edge of their 65-unit column.
            /// </summary>
            private static Label AmountLabel(string path, int column)
            {
                var label = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(label, 0);
                Grid.SetColumn(label, column);
                label.SetBinding(Label.TextProperty, path);
                label.SetDynamicResource(VisualElement.StyleProperty, "SmallReg");
                return label;
            }

            /// <summary>
            /// When stringFormat is null, the binding applies no format and the span shows the
            /// bound value as it arrives.
            /// </summary>
            private static Span BoundSpan(string path, string stringFormat = null)
            {
                var span = new Span();
                span.SetBinding(Span.TextProperty, new Binding(path, stringFormat: stringFormat));
                return span;
            }

            private static Span TextSpan(string text)
            {
                return new Span { Text = text };
            }

            private static string Translate(string key)
            {
                // The markup extension is called directly with a null service provider, and the
                // resulting string is set once when the template builds.
                return (string)new TranslateExtension { Text = key }.ProvideValue(null);
            }
        }
    }
}
