/*
 * Sets up the passenger detail page. After the XAML controls exist, the constructor gives the cvs
 * control a row template built in code, and two list event handlers stop rows from staying
 * selected. Each row binds its icon, name, document number and translated name to its own item.
 * The delete icon's visibility and tap command bind through cov's BindingContext instead, so the
 * page-level context decides when deleting is offered and receives the tapped item. The template
 * refers to cvs and cov, so it can only be assigned after InitializeComponent.
 */
using FFImageLoading.Forms;
using Infra.Common.Form.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.CheckOut.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThongTinHanhKhachChiTiet : ContentPage
    {
        /// <summary>
        /// Code-behind for the passenger detail checkout page, built in code.
        /// </summary>
        public ThongTinHanhKhachChiTiet()
        {
            // Must run first; builds the controls before anything touches them.
            InitializeComponent();
            // The factory runs each time the control creates a row, so every row gets its own new
            // set of controls rather than sharing instances.
            cvs.ItemTemplate = new DataTemplate(() =>
            {
                var grid = new Grid() { HorizontalOptions = LayoutOptions.FillAndExpand }; 
                // Each item sets its own row colour through its BackGroundColor property.
                grid.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BackGroundColor"));
                // A single Auto row lets the row grow when a label wraps onto more lines.
                grid.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto")});
                // Fixed columns of 35, 90, 70 and 30 leave the rest to the star column; on a
                // 400-wide row the name column gets 400-35-90-70-30 = 175.
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("35") });
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("90") });
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("70") });
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("30") });
                       
                
                // 25 plus a 5 margin on each side gives 35, the exact width of column 0.
                var img = new CachedImage()
                {
                    Margin = new Thickness(5),
                    WidthRequest = 25,
                    HeightRequest = 25,
                    Aspect = Aspect.AspectFit
                }; 
                img.SetBinding(CachedImage.SourceProperty, new Binding("DoiTuong.Icon"));
                img.SetValue(Grid.ColumnProperty, 0);
                img.SetValue(Grid.RowProperty, 0);
                grid.Children.Add(img);

                var labelHoten = new Label(); 
                labelHoten.SetValue(Grid.RowProperty, 0);
                labelHoten.SetValue(Grid.ColumnProperty, 1);
                labelHoten.SetBinding(Label.TextProperty, new Binding("HoTen"));
                labelHoten.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Start);
                labelHoten.SetValue(Label.VerticalTextAlignmentProperty, TextAlignment.Center); 
                // WordWrap lets a long name take extra lines, which the Auto row height absorbs.
                labelHoten.SetValue(Label.LineBreakModeProperty, LineBreakMode.WordWrap);
                // The style and font are looked up by key in the application's Resources, where
                // they are defined; the page's own dictionary holds none of them.
                labelHoten.Style = (Style)GetResource("SmallReg");
                grid.Children.Add(labelHoten);

                var labelMaGiayTo = new Label();
                labelMaGiayTo.SetValue(Grid.RowProperty, 0);
                labelMaGiayTo.SetValue(Grid.ColumnProperty, 2);
                labelMaGiayTo.SetBinding(Label.TextProperty, new Binding("SoGiayTo")); 
                labelMaGiayTo.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Start);
                labelMaGiayTo.SetValue(Label.VerticalTextAlignmentProperty, TextAlignment.Center);
                labelMaGiayTo.SetValue(Label.LineBreakModeProperty, LineBreakMode.WordWrap);
                labelMaGiayTo.Style = (Style)GetResource("SmallReg");
                grid.Children.Add(labelMaGiayTo);

                var labelTenPT = new Label();
                labelTenPT.SetValue(Grid.RowProperty, 0);
                labelTenPT.SetValue(Grid.ColumnProperty, 3);
                // Nested path: the text comes from the TenPTTranslate property of the item's
                // DoiTuong object.
                labelTenPT.SetBinding(Label.TextProperty, new Binding("DoiTuong.TenPTTranslate")); 
                labelTenPT.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Start);
                labelTenPT.SetValue(Label.VerticalTextAlignmentProperty, TextAlignment.Center);
                labelTenPT.SetValue(Label.LineBreakModeProperty, LineBreakMode.WordWrap);
                labelTenPT.Style = (Style)GetResource("SmallReg");
                grid.Children.Add(labelTenPT);
              
                // The glyph depends on the FontFamily resource to render, and its grey colour is
                // set here rather than through a style.
                var labelDelete = new Label  
                {
                    Text = "\uf1f8",
                    FontSize = 16,
                    FontFamily = (OnPlatform<string>)GetResource("FontAwesomeSolid"),
                    TextColor = Color.FromHex("#989898"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                };  
                // Inside the template the BindingContext is the row item, so source: cov is what
                // reaches the outer context's IsChonXoa flag; the icon shows only while that flag
                // is true.
                labelDelete.SetBinding(Label.IsVisibleProperty, new Binding("BindingContext.IsChonXoa", source: cov));
                var tapXoa = new TapGestureRecognizer
                {
                    NumberOfTapsRequired = 1
                };
                // The command also comes from cov's context, so every row shares the one
                // page-level delete command.
                tapXoa.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.TapXoaHanhKhachCommand", BindingMode.TwoWay, source: cov));
                // The path "." passes the row's item itself as the parameter, telling the command
                // which passenger to remove.
                tapXoa.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                labelDelete.GestureRecognizers.Add(tapXoa); 
                grid.Children.Add(labelDelete);
                labelDelete.SetValue(Grid.RowProperty, 0);
                labelDelete.SetValue(Grid.ColumnProperty, 4); 

                return new ViewCell { View = grid  };
            });
        }

        /// <summary>
        /// Clearing SelectedItem on tap keeps the row from staying highlighted, and SelectionMode
        /// None stops later taps from selecting.
        /// </summary>
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }

        /// <summary>
        /// Setting SelectedItem to null here raises ItemSelected once more with a null item, but
        /// the handler only sets null again, so it does not loop.
        /// </summary>
        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }
    }
}
