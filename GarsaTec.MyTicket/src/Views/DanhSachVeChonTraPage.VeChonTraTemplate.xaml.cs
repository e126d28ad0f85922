/*
 * Builds in code the view for one row in a list of tickets chosen for return. The row is a
 * five-row, three-column Grid wrapped in a StackLayout, and the whole row shows or hides with the
 * bound item's IsCheckedTraVe. Every varying value reaches the view through a binding path on the
 * row's binding context, such as TenKH, ToaSo, ChoSo, TienThuText, LePhiText and TienTraText.
 * Styles are looked up by key in application resources through GetStyle, and fixed captions come
 * from TranslateExtension through Translate. LoadDataTemplate returns the root typed as object,
 * which fits the Func<object> a DataTemplate constructor accepts.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Infra.Common.Views;
using Infra.Common.Form.Helpers;
using FFImageLoading.Forms;

namespace GarsaTec.MyTicket.Views
{
    public partial class DanhSachVeChonTraPage : ChildContentPage
    {
        private sealed partial class VeChonTraTemplate
        {
            /// <summary>
            /// Each call creates a fresh tree with unresolved bindings, so no view is shared
            /// between rows; the bindings read the row item only once a binding context is assigned
            /// to the root or inherited by it.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Row 0 is one unit high and holds only the divider; rows 1 to 4 size to their
                // content. The left column is fixed at 60 for the icon, the right column sizes to
                // its widest content and the star column takes what is left. For example, a
                // 360-wide row whose right column measures 100, with the default column spacing of
                // 6, leaves 360 - 60 - 100 - 12 = 188 for the middle.
                var grid = new Grid()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, 5),
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(1) },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(60) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };

                // The divider's visible width comes from FillAndExpand across the three spanned
                // columns, and its height from row 0's fixed height of one unit, not from
                // WidthRequest.
                var line = new BoxView()
                {
                    Color = Color.FromRgba(240, 240, 240, 255),
                    WidthRequest = 1,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(line, 0);
                Grid.SetColumn(line, 0);
                Grid.SetColumnSpan(line, 3);
                grid.Children.Add(line);

                // HeightRequest of 60 matches the fixed width of column 0, and AspectFit scales
                // the bound image to fit inside that box without cropping.
                var icon = new CachedImage()
                {
                    HorizontalOptions=LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0),
                    HeightRequest = 60,
                    Aspect = Aspect.AspectFit
                };
                icon.SetBinding(CachedImage.SourceProperty, "Icon");
                // The horizontal StackLayout adds a vertical margin of 10 around the icon.
                var iconLayout = new StackLayout()
                {
                    Margin = new Thickness(0, 10),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    Children = { icon }
                };
                // Spanning rows 1 to 3 keeps the icon beside the name, type and ID lines, while
                // column 0 of row 4 stays empty below it.
                Grid.SetRow(iconLayout, 1);
                Grid.SetColumn(iconLayout, 0);
                Grid.SetRowSpan(iconLayout, 3);
                grid.Children.Add(iconLayout);

                // Converting the invariant string through TextAlignmentConverter gives the same
                // TextAlignment value that XAML would produce from that attribute text; the same
                // pattern is repeated for every label below.
                var tenKH = new Label()
                {
                    Style = GetStyle("MedReg"),
                    HorizontalTextAlignment=(TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Start"),
                };
                tenKH.SetBinding(Label.TextProperty, "TenKH");
                Grid.SetRow(tenKH, 1);
                Grid.SetColumn(tenKH, 1);
                grid.Children.Add(tenKH);

                var doiTuong = new Label()
                {
                    Style = GetStyle("MedLight"),
                    HorizontalTextAlignment=(TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Start"),
                    VerticalTextAlignment=(TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center")
                };
                doiTuong.SetBinding(Label.TextProperty, "DoiTuongText");
                Grid.SetRow(doiTuong, 2);
                Grid.SetColumn(doiTuong, 1);
                grid.Children.Add(doiTuong);

                var cmnd = new Label()
                {
                    Style = GetStyle("MedReg"),
                    VerticalTextAlignment=(TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center"),
                    HorizontalTextAlignment=(TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Start"),
                };
                cmnd.SetBinding(Label.TextProperty, "CMND");
                Grid.SetRow(cmnd, 3);
                Grid.SetColumn(cmnd, 1);
                grid.Children.Add(cmnd);

                // Coach and seat numbers are bound as separate spans so they can be mixed with
                // fixed captions inside one formatted label instead of needing a combined property
                // on the item.
                var toaSo = new Span();
                toaSo.SetBinding(Span.TextProperty, "ToaSo");
                var choSo = new Span();
                choSo.SetBinding(Span.TextProperty, "ChoSo");
                var toaCho = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions=LayoutOptions.FillAndExpand,
                    HorizontalOptions=LayoutOptions.End,
                    Spacing=0,
                    Children =
                    {
                        new Label()
                        {
                            // The label reads caption, space, coach number, space, caption, space,
                            // seat number. With ToaSo "3" and ChoSo "12", the bound parts show 3
                            // and 12 after the two translated captions.
                            VerticalOptions=LayoutOptions.CenterAndExpand,
                            LineBreakMode=LineBreakMode.WordWrap,
                            HorizontalOptions=LayoutOptions.EndAndExpand,
                            HorizontalTextAlignment=(TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("End"),
                            VerticalTextAlignment=(TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center"),
                            Style = GetStyle("MedReg"),
                            FormattedText = new FormattedString()
                            {
                                Spans = {
                                new Span{Text=Translate("Coach")},
                                new Span{Text=" "},
                                toaSo,
                                new Span{Text=" "},
                                new Span{Text=Translate("Seat")},
                                new Span{Text=" "},
                                choSo,
                            }}
                        }
                    }
                };
                // The coach and seat label takes the top-right cell, across from the customer
                // name.
                Grid.SetRow(toaCho, 1);
                Grid.SetColumn(toaCho, 2);
                grid.Children.Add(toaCho);

                // The seat type name sits under the coach and seat text in the right column and is
                // end-aligned to line up with it.
                var tenLoaiCho = new Label()
                {
                    Style = GetStyle("MedLight"),
                    VerticalTextAlignment=(TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center"),
                    HorizontalTextAlignment=(TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("End"),
                };
                tenLoaiCho.SetBinding(Label.TextProperty, "TenLoaiChoText");
                Grid.SetRow(tenLoaiCho, 2);
                Grid.SetColumn(tenLoaiCho, 2);
                grid.Children.Add(tenLoaiCho);

                // Style and colour are set on the span itself, not on its label, because the
                // label's formatted text holds only this span.
                var tienThu = new Span()
                {
                    Style = GetStyle("MedLight"),
                    TextColor = Color.FromRgb(117, 136, 226)
                };
                tienThu.SetBinding(Span.TextProperty, "TienThuText");
                var tienThuLayout = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions=LayoutOptions.EndAndExpand,
                    VerticalOptions=LayoutOptions.FillAndExpand,
                    Spacing=0,
                    Margin = new Thickness(0),
                    Children =
                    {
                        new Label()
                        {
                            HorizontalOptions=LayoutOptions.EndAndExpand,
                            LineBreakMode=LineBreakMode.WordWrap,
                            VerticalOptions=LayoutOptions.FillAndExpand,
                            VerticalTextAlignment=(TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center"),
                            HorizontalTextAlignment=(TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("End"),
                            Margin=new Thickness(0,0,0,0),
                            FormattedText = new FormattedString()
                            {
                                Spans = {
                                tienThu,
                            }}
                        },
                    }
                };
                // The collected amount takes row 3 of the right column, level with the ID line in
                // the middle column.
                Grid.SetRow(tienThuLayout, 3);
                Grid.SetColumn(tienThuLayout, 2);
                grid.Children.Add(tienThuLayout);

                // The fee line puts a translated caption and a colon with two spaces in MedReg
                // ahead of the bound amount, which is MedLight and coloured.
                var lePhi = new Span()
                {
                    Style = GetStyle("MedLight"),
                    TextColor = Color.FromRgb(117, 136, 226)
                };
                lePhi.SetBinding(Span.TextProperty, "LePhiText");
                var lePhiLayout = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions=LayoutOptions.StartAndExpand,
                    VerticalOptions=LayoutOptions.FillAndExpand,
                    Spacing=0,
                    Margin = new Thickness(0),
                    Children =
                    {
                        new Label()
                        {
                            HorizontalOptions=LayoutOptions.EndAndExpand,
                            VerticalOptions=LayoutOptions.FillAndExpand,
                            VerticalTextAlignment=(TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center"),
                            HorizontalTextAlignment=(TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("End"),
                            Margin=new Thickness(0,0,0,0),
                            FormattedText = new FormattedString()
                            {
                                Spans = {
                                new Span{Text=Translate("Fee_return_ticket"),Style = GetStyle("MedReg")},
                                new Span(){Text=":  ",Style = GetStyle("MedReg")},
                                lePhi,
                            }
                            }
                        },
                    }
                };
                // The fee goes in the middle column of the last row, below the ID line, while the
                // refund amount fills the right column of that same row.
                Grid.SetRow(lePhiLayout, 4);
                Grid.SetColumn(lePhiLayout, 1);
                grid.Children.Add(lePhiLayout);

                // The refund amount uses the same colour and style as the collected amount and the
                // fee, so the three money values look alike.
                var tienTra = new Span()
                {
                    TextColor = Color.FromRgb(117, 136, 226),
                    Style = GetStyle("MedLight")
                };
                tienTra.SetBinding(Span.TextProperty, "TienTraText");
                var tienTraLayout = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions=LayoutOptions.EndAndExpand,
                    VerticalOptions=LayoutOptions.FillAndExpand,
                    Spacing=0,
                    Margin = new Thickness(0),
                    Children =
                    {
                        new Label()
                        {
                            // Here the inner label is start-aligned while its outer StackLayout is
                            // EndAndExpand, so the caption and the amount stay together and the
                            // group is pushed toward the right edge.
                            HorizontalOptions=LayoutOptions.StartAndExpand,
                            VerticalOptions=LayoutOptions.FillAndExpand,
                            VerticalTextAlignment=(TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center"),
                            HorizontalTextAlignment=(TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Start"),
                            Margin=new Thickness(0,0,0,0),
                            FormattedText = new FormattedString()
                            {
                                Spans = {
                                new Span{Text=Translate("Return_monney_ticket"),Style = GetStyle("MedReg")},
                                new Span(){Text=":  ",Style = GetStyle("MedReg")},
                                tienTra,
                            }},
                        },
                    }
                };
                Grid.SetRow(tienTraLayout, 4);
                Grid.SetColumn(tienTraLayout, 2);
                grid.Children.Add(tienTraLayout);

                // The wrapper lets a single binding control the whole row: when IsCheckedTraVe is
                // false, the grid, divider included, is hidden.
                var root = new StackLayout()
                {
                    Margin = new Thickness(0),
                    Spacing = 0,
                    Children = { grid }
                };
                root.SetBinding(VisualElement.IsVisibleProperty, "IsCheckedTraVe");
                return root;
            }

            private static Style GetStyle(string key)
            {
                // The lookup reads only the application-level dictionary, so a style defined only
                // in page resources is not found; a missing key makes the indexer throw, and a
                // non-Style value makes the cast throw.
                return (Style)Application.Current.Resources[key];
            }

            private static string Translate(string key)
            {
                // A new extension is made for each call with Text set to the key, and its value is
                // cast to string. Because the result is assigned as plain text rather than bound,
                // a caption is fixed when the row is built and does not change later.
                return (string)new TranslateExtension { Text = key }.ProvideValue(null);
            }
        }
    }
}
