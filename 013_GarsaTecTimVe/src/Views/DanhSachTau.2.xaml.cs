using GarsaTec.Common.RequestModel;
using GarsaTec.Common.RequestModel.BaseRequestModel;
using GarsaTec.Common.RestApi;
using GarsaTec.Common.RestApi.TimVe;
using GarsaTec.Common.ResultSet.Wrap.Implement;
using GarsaTec.TimVe.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.TimVe.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DanhSachTau : ContentPage
    {         
        /// <summary>
        /// Builds only the XAML-declared content; the card template below is not attached to any
        /// list by the code here.
        /// </summary>
        public DanhSachTau()
        {
            InitializeComponent();
        }

        sealed class DataTemplates
        {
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


                var stackLayout = new StackLayout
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
                    Color = Color.FromRgba(204, 208, 212, 255),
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
                    FontFamily = (string)Application.Current.Resources["FontAwesomeSolid"],
                    TextColor = Color.FromRgba(152, 152, 152, 255),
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

                stackLayout.Children.Add(thoiGianDiTauLabel);
                thoiGianDiTauLabel.SetBinding(Label.TextProperty, thoiGianDiTauBinding);

                stackLayout.Children.Add(hr);

                stackLayout.Children.Add(tongChoConLabel);
                tongChoConLabel.SetBinding(Label.TextProperty, tongChoConBinding);

                stackLayout.SetValue(StackLayout.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                stackLayout.SetValue(Grid.RowProperty, 0);
                stackLayout.SetValue(Grid.ColumnProperty, 2);
                // The middle stack spans rows 0 to 2 so the travel time, divider line and seat
                // count stay centred vertically between the two time columns.
                stackLayout.SetValue(Grid.RowSpanProperty, 3);
                stackLayout.VerticalOptions = LayoutOptions.CenterAndExpand;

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
                rightArrow.SetValue(Label.TextColorProperty, Color.FromRgba(152, 152, 152, 255));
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
                grid.Children.Add(stackLayout);
                grid.Children.Add(tenGaDiLabel);
                grid.Children.Add(tenGaDenLabel);
                grid.Children.Add(rightArrow);

                // The white stack sits inside the frame so the card background stays white
                // whatever colour the frame has.
                StackLayout stackLayout1 = new StackLayout()
                { BackgroundColor = Color.White,
                   
                };
                stackLayout1.Children.Add(grid);

                Frame frame = new Frame()
                {
                    Content = stackLayout1,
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
