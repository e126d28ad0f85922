/*
 * Builds one row of a ticket list in code: a StackLayout root holding a five-row, three-column
 * Grid with a divider line, a tick box and labels whose text is bound to properties of the row's
 * binding context. LoadDataTemplate creates every element up front, then sets each element's
 * properties, attaches it to its parent and returns the root. Two helpers read the parentValues
 * field. FindReference finds the element named "cov", whose BindingContext supplies the tap
 * command, and FindStyle looks up style keys there before falling back to the application's
 * resources. parentValues must therefore be set before LoadDataTemplate runs, since a null array
 * makes either helper's foreach throw NullReferenceException.
 */
#pragma warning disable 1591

namespace GarsaTec.MyTicket.Views {
    
    
    public partial class ThongTinTraVePage : global::Infra.Common.Views.ChildContentPage {
        private sealed partial class TicketItemTemplate {
            /// <summary>
            /// The elements around the row, nearest first, searched for names and styles.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Returns the root StackLayout typed as object. Each call creates a fresh set of
            /// elements, so rows never share views. Bindings on the elements carry no source except
            /// the tap command, so they all resolve against whatever BindingContext the row is
            /// later given.
            /// </summary>
            internal object LoadDataTemplate() {
                global::Xamarin.Forms.TapGestureRecognizer gstr_id_2 = new global::Xamarin.Forms.TapGestureRecognizer();
                global::Xamarin.Forms.Grid layout_default_id_3 = new global::Xamarin.Forms.Grid();
                global::Xamarin.Forms.RowDefinition row_1_id_4 = new global::Xamarin.Forms.RowDefinition();
                global::Xamarin.Forms.RowDefinition row_2_id_5 = new global::Xamarin.Forms.RowDefinition();
                global::Xamarin.Forms.RowDefinition row_3_id_6 = new global::Xamarin.Forms.RowDefinition();
                global::Xamarin.Forms.RowDefinition row_4_id_7 = new global::Xamarin.Forms.RowDefinition();
                global::Xamarin.Forms.RowDefinition row_5_id_8 = new global::Xamarin.Forms.RowDefinition();
                global::Xamarin.Forms.ColumnDefinition col_1_id_9 = new global::Xamarin.Forms.ColumnDefinition();
                global::Xamarin.Forms.ColumnDefinition col_2_id_10 = new global::Xamarin.Forms.ColumnDefinition();
                global::Xamarin.Forms.ColumnDefinition col_3_id_11 = new global::Xamarin.Forms.ColumnDefinition();
                global::Xamarin.Forms.BoxView box_view_id_12 = new global::Xamarin.Forms.BoxView();
                global::FFImageLoading.Forms.CachedImage cached_image_id_14 = new global::FFImageLoading.Forms.CachedImage();
                global::Xamarin.Forms.Frame frame_id_13 = new global::Xamarin.Forms.Frame();
                global::Xamarin.Forms.StackLayout layout_default_id_18 = new global::Xamarin.Forms.StackLayout();
                global::Xamarin.Forms.Label label_id_19 = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.Label label_id_20 = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.Label label_id_21 = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.Span spn_id_24 = new global::Xamarin.Forms.Span();
                global::Xamarin.Forms.Span spn_id_25 = new global::Xamarin.Forms.Span();
                global::Xamarin.Forms.Span spn_id_26 = new global::Xamarin.Forms.Span();
                global::Xamarin.Forms.Span spn_id_27 = new global::Xamarin.Forms.Span();
                global::Xamarin.Forms.Span spn_id_28 = new global::Xamarin.Forms.Span();
                global::Xamarin.Forms.Span spn_id_29 = new global::Xamarin.Forms.Span();
                global::Xamarin.Forms.Span spn_id_30 = new global::Xamarin.Forms.Span();
                global::Xamarin.Forms.FormattedString fmtStr_id_31 = new global::Xamarin.Forms.FormattedString();
                global::Xamarin.Forms.Label label_id_22 = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.StackLayout layout_default_id_17 = new global::Xamarin.Forms.StackLayout();
                global::Xamarin.Forms.Label label_id_23 = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.Span spn_id_48 = new global::Xamarin.Forms.Span();
                global::Xamarin.Forms.FormattedString fmtStr_id_47 = new global::Xamarin.Forms.FormattedString();
                global::Xamarin.Forms.Label label_id_46 = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.StackLayout layout_default_id_45 = new global::Xamarin.Forms.StackLayout();
                global::Xamarin.Forms.Span spn_id_38 = new global::Xamarin.Forms.Span();
                global::Xamarin.Forms.Span spn_id_39 = new global::Xamarin.Forms.Span();
                global::Xamarin.Forms.Span spn_id_40 = new global::Xamarin.Forms.Span();
                global::Xamarin.Forms.FormattedString fmtStr_id_44 = new global::Xamarin.Forms.FormattedString();
                global::Xamarin.Forms.Label label_id_37 = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.StackLayout layout_default_id_16 = new global::Xamarin.Forms.StackLayout();
                global::Xamarin.Forms.Span spn_id_33 = new global::Xamarin.Forms.Span();
                global::Xamarin.Forms.Span spn_id_34 = new global::Xamarin.Forms.Span();
                global::Xamarin.Forms.Span spn_id_35 = new global::Xamarin.Forms.Span();
                global::Xamarin.Forms.FormattedString fmtStr_id_36 = new global::Xamarin.Forms.FormattedString();
                global::Xamarin.Forms.Label label_id_32 = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.StackLayout layout_default_id_49 = new global::Xamarin.Forms.StackLayout();
                global::Xamarin.Forms.StackLayout ss_default_id_15 = new global::Xamarin.Forms.StackLayout();
                // Attaches a new NameScope to the root. Nothing is registered into it here, so it
                // exists only to give this row a scope of its own on the root element.
                global::Xamarin.Forms.Internals.NameScope nameScope = new global::Xamarin.Forms.Internals.NameScope();
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(ss_default_id_15, nameScope);
                ss_default_id_15.Margin = new global::Xamarin.Forms.Thickness(0, 0, 0, 0);
                ss_default_id_15.Spacing = 0;
                // The command comes from the BindingContext of the element named "cov", not from
                // the row's own context. FindReference runs once, while the row is built, so the
                // source element is fixed for the life of this row.
                gstr_id_2.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, new global::Xamarin.Forms.Binding("BindingContext.ItemSelectedCommand", source: FindReference("cov")));
                // Path "." binds the parameter to the row's whole BindingContext, so the command
                // receives the item that was tapped.
                gstr_id_2.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandParameterProperty, new global::Xamarin.Forms.Binding("."));
                gstr_id_2.NumberOfTapsRequired = 1;
                // Attached to the root, so a single tap anywhere in the row, including its
                // margins, raises the command.
                ss_default_id_15.GestureRecognizers.Add(gstr_id_2);
                layout_default_id_3.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                layout_default_id_3.Margin = new global::Xamarin.Forms.Thickness(0, 5);
                // Row 0 is one unit high and holds only the divider. Rows 1 to 3 size to their
                // content, and row 4 takes whatever height is left over.
                row_1_id_4.Height = new global::Xamarin.Forms.GridLength(1);
                ((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.RowDefinition>)layout_default_id_3.RowDefinitions).Add(row_1_id_4);
                row_2_id_5.Height = global::Xamarin.Forms.GridLength.Auto;
                ((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.RowDefinition>)layout_default_id_3.RowDefinitions).Add(row_2_id_5);
                row_3_id_6.Height = global::Xamarin.Forms.GridLength.Auto;
                ((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.RowDefinition>)layout_default_id_3.RowDefinitions).Add(row_3_id_6);
                row_4_id_7.Height = global::Xamarin.Forms.GridLength.Auto;
                ((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.RowDefinition>)layout_default_id_3.RowDefinitions).Add(row_4_id_7);
                row_5_id_8.Height = global::Xamarin.Forms.GridLength.Star;
                ((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.RowDefinition>)layout_default_id_3.RowDefinitions).Add(row_5_id_8);
                // Column 0 is fixed at 50 for the tick box, column 2 sizes to the right-hand
                // labels, and column 1 takes the width between them.
                col_1_id_9.Width = new global::Xamarin.Forms.GridLength(50);
                ((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.ColumnDefinition>)layout_default_id_3.ColumnDefinitions).Add(col_1_id_9);
                col_2_id_10.Width = global::Xamarin.Forms.GridLength.Star;
                ((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.ColumnDefinition>)layout_default_id_3.ColumnDefinitions).Add(col_2_id_10);
                col_3_id_11.Width = global::Xamarin.Forms.GridLength.Auto;
                ((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.ColumnDefinition>)layout_default_id_3.ColumnDefinitions).Add(col_3_id_11);
                box_view_id_12.Color = global::Xamarin.Forms.Color.FromHex("#F0F0F0");
                // Row 0 with ColumnSpan 3 makes the BoxView a line across the full width. Its
                // thickness comes from the one-unit row height, while FillAndExpand stretches it
                // sideways past its WidthRequest of 1.
                box_view_id_12.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                box_view_id_12.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                box_view_id_12.WidthRequest = 1;
                box_view_id_12.SetValue(global::Xamarin.Forms.Grid.ColumnSpanProperty, 3);
                box_view_id_12.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
                box_view_id_12.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                layout_default_id_3.Children.Add(box_view_id_12);
                // This stack spans rows 1 to 4 of column 0, so the tick box sits beside all the
                // text rows and is centred vertically by the frame's CenterAndExpand.
                layout_default_id_18.Spacing = 0;
                layout_default_id_18.Margin = new global::Xamarin.Forms.Thickness(0, 0, 0, 0);
                layout_default_id_18.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
                layout_default_id_18.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                layout_default_id_18.SetValue(global::Xamarin.Forms.Grid.RowSpanProperty, 4);
                layout_default_id_18.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                layout_default_id_18.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                layout_default_id_18.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
                frame_id_13.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                frame_id_13.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                frame_id_13.Margin = new global::Xamarin.Forms.Thickness(5, 5, 5, 5);
                frame_id_13.BackgroundColor = global::Xamarin.Forms.Color.FromHex("#C2E8FF");
                frame_id_13.Padding = new global::Xamarin.Forms.Thickness(3);
                frame_id_13.CornerRadius = 2;
                frame_id_13.VerticalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand;
                frame_id_13.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start;
                frame_id_13.HasShadow = false;
                frame_id_13.BorderColor = global::Xamarin.Forms.Color.Black;
                // The frame and the image inside it bind visibility to different properties. With
                // IsShowCheckTraVe true and IsCheckedTraVe false, the row shows an empty box. With
                // IsShowCheckTraVe false, nothing shows whatever IsCheckedTraVe holds, because the
                // image's parent is hidden.
                frame_id_13.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding("IsShowCheckTraVe"));
                // The string goes through FFImageLoading's own converter, the same one it uses to
                // turn a text value into an ImageSource.
                cached_image_id_14.Source = (global::Xamarin.Forms.ImageSource)new global::FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("icon_tick");
                cached_image_id_14.Aspect = global::Xamarin.Forms.Aspect.AspectFit;
                cached_image_id_14.HeightRequest = 20;
                cached_image_id_14.WidthRequest = 20;
                cached_image_id_14.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding("IsCheckedTraVe"));
                frame_id_13.Content = cached_image_id_14;
                layout_default_id_18.Children.Add(frame_id_13);
                layout_default_id_3.Children.Add(layout_default_id_18);
                // Column 1, rows 1 to 3, holds three single-bound labels stacked top to bottom:
                // TenKH, DoiTuongText and CMND.
                label_id_19.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
                label_id_19.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
                label_id_19.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("TenKH"));
                label_id_19.HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.Start;
                // FindStyle can return null when the key is found nowhere, and the label then has
                // no style.
                label_id_19.Style = FindStyle("MedReg");
                layout_default_id_3.Children.Add(label_id_19);
                label_id_20.SetValue(global::Xamarin.Forms.Grid.RowProperty, 2);
                label_id_20.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
                label_id_20.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("DoiTuongText"));
                label_id_20.HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.Start;
                label_id_20.Style = FindStyle("MedLight");
                label_id_20.VerticalTextAlignment = global::Xamarin.Forms.TextAlignment.Center;
                layout_default_id_3.Children.Add(label_id_20);
                label_id_21.SetValue(global::Xamarin.Forms.Grid.RowProperty, 3);
                label_id_21.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
                label_id_21.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("CMND"));
                label_id_21.VerticalTextAlignment = global::Xamarin.Forms.TextAlignment.Center;
                label_id_21.HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.Start;
                label_id_21.Style = FindStyle("MedReg");
                layout_default_id_3.Children.Add(label_id_21);
                // The stack puts the combined coach and seat label in row 1 of the right-hand
                // column, pushed to the right edge by End.
                layout_default_id_17.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
                layout_default_id_17.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
                layout_default_id_17.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 2);
                layout_default_id_17.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                layout_default_id_17.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.End;
                layout_default_id_17.Spacing = 0;
                label_id_22.VerticalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand;
                label_id_22.LineBreakMode = global::Xamarin.Forms.LineBreakMode.WordWrap;
                label_id_22.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand;
                label_id_22.HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.End;
                label_id_22.VerticalTextAlignment = global::Xamarin.Forms.TextAlignment.Center;
                label_id_22.Style = FindStyle("MedReg");
                // The spans are built in order: translated key, space, ToaSo, space, translated
                // key, space, ChoSo. If the keys translate to X and Y and the item holds ToaSo 3
                // and ChoSo 12, the label reads "X 3 Y 12". Translate runs once per row built, not
                // once per list.
                spn_id_24.Text = Translate("Coach");
                fmtStr_id_31.Spans.Add(spn_id_24);
                spn_id_25.Text = " ";
                fmtStr_id_31.Spans.Add(spn_id_25);
                spn_id_26.SetBinding(global::Xamarin.Forms.Span.TextProperty, new global::Xamarin.Forms.Binding("ToaSo"));
                fmtStr_id_31.Spans.Add(spn_id_26);
                spn_id_27.Text = " ";
                fmtStr_id_31.Spans.Add(spn_id_27);
                spn_id_28.Text = Translate("Seat");
                fmtStr_id_31.Spans.Add(spn_id_28);
                spn_id_29.Text = " ";
                fmtStr_id_31.Spans.Add(spn_id_29);
                spn_id_30.SetBinding(global::Xamarin.Forms.Span.TextProperty, new global::Xamarin.Forms.Binding("ChoSo"));
                fmtStr_id_31.Spans.Add(spn_id_30);
                label_id_22.FormattedText = fmtStr_id_31;
                layout_default_id_17.Children.Add(label_id_22);
                layout_default_id_3.Children.Add(layout_default_id_17);
                // Row 2 of the right-hand column holds the single bound text TenLoaiChoText,
                // right-aligned under the coach and seat line.
                label_id_23.SetValue(global::Xamarin.Forms.Grid.RowProperty, 2);
                label_id_23.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 2);
                label_id_23.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("TenLoaiChoText"));
                label_id_23.Style = FindStyle("MedLight");
                label_id_23.VerticalTextAlignment = global::Xamarin.Forms.TextAlignment.Center;
                label_id_23.HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.End;
                layout_default_id_3.Children.Add(label_id_23);
                // Row 3 of the right-hand column holds TienThuText in one span, wrapped in a stack
                // so that EndAndExpand can push it to the right.
                layout_default_id_45.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
                layout_default_id_45.SetValue(global::Xamarin.Forms.Grid.RowProperty, 3);
                layout_default_id_45.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 2);
                layout_default_id_45.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand;
                layout_default_id_45.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                layout_default_id_45.Spacing = 0;
                layout_default_id_45.Margin = new global::Xamarin.Forms.Thickness(0, 0, 0, 0);
                label_id_46.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand;
                label_id_46.LineBreakMode = global::Xamarin.Forms.LineBreakMode.WordWrap;
                label_id_46.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                label_id_46.VerticalTextAlignment = global::Xamarin.Forms.TextAlignment.Center;
                label_id_46.HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.End;
                label_id_46.Margin = new global::Xamarin.Forms.Thickness(0, 0, 0, 0);
                spn_id_48.SetBinding(global::Xamarin.Forms.Span.TextProperty, new global::Xamarin.Forms.Binding("TienThuText"));
                spn_id_48.Style = FindStyle("MedLight");
                // The TextColor set here is a local value, so it takes precedence over any colour
                // setter in the MedLight style applied just above.
                spn_id_48.TextColor = global::Xamarin.Forms.Color.FromHex("#7588E2");
                fmtStr_id_47.Spans.Add(spn_id_48);
                label_id_46.FormattedText = fmtStr_id_47;
                layout_default_id_45.Children.Add(label_id_46);
                layout_default_id_3.Children.Add(layout_default_id_45);
                // Row 4 spans only column 1, next to the fee in column 2. The key text and the ":
                // " separator use MedReg, while the bound Message uses MedLight, so a single label
                // mixes two looks.
                layout_default_id_16.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
                layout_default_id_16.SetValue(global::Xamarin.Forms.Grid.RowProperty, 4);
                layout_default_id_16.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
                layout_default_id_16.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.StartAndExpand;
                layout_default_id_16.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                layout_default_id_16.Spacing = 0;
                layout_default_id_16.Margin = new global::Xamarin.Forms.Thickness(0, 0, 0, 0);
                label_id_37.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.StartAndExpand;
                label_id_37.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                // Text in this label is top-aligned, unlike the fee label beside it, so a Message
                // that wraps over several lines grows downwards from the top of row 4.
                label_id_37.VerticalTextAlignment = global::Xamarin.Forms.TextAlignment.Start;
                label_id_37.LineBreakMode = global::Xamarin.Forms.LineBreakMode.WordWrap;
                label_id_37.HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.Start;
                label_id_37.Margin = new global::Xamarin.Forms.Thickness(0, 0, 0, 0);
                spn_id_38.Text = Translate("Return_content_ticket");
                spn_id_38.Style = FindStyle("MedReg");
                fmtStr_id_44.Spans.Add(spn_id_38);
                spn_id_39.Text = ": ";
                spn_id_39.Style = FindStyle("MedReg");
                fmtStr_id_44.Spans.Add(spn_id_39);
                spn_id_40.SetBinding(global::Xamarin.Forms.Span.TextProperty, new global::Xamarin.Forms.Binding("Message"));
                spn_id_40.Style = FindStyle("MedLight");
                fmtStr_id_44.Spans.Add(spn_id_40);
                label_id_37.FormattedText = fmtStr_id_44;
                layout_default_id_16.Children.Add(label_id_37);
                layout_default_id_3.Children.Add(layout_default_id_16);
                // Row 4, column 2 holds the fee: the translated key and ": " in MedReg, then
                // LePhiText in MedLight with its own local colour.
                layout_default_id_49.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
                layout_default_id_49.SetValue(global::Xamarin.Forms.Grid.RowProperty, 4);
                layout_default_id_49.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 2);
                layout_default_id_49.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand;
                layout_default_id_49.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                layout_default_id_49.Spacing = 0;
                layout_default_id_49.Margin = new global::Xamarin.Forms.Thickness(0, 0, 0, 0);
                label_id_32.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand;
                label_id_32.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                label_id_32.VerticalTextAlignment = global::Xamarin.Forms.TextAlignment.Center;
                label_id_32.HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.End;
                label_id_32.Margin = new global::Xamarin.Forms.Thickness(0, 0, 0, 0);
                spn_id_33.Text = Translate("Fee_return_ticket");
                spn_id_33.Style = FindStyle("MedReg");
                fmtStr_id_36.Spans.Add(spn_id_33);
                spn_id_34.Text = ": ";
                spn_id_34.Style = FindStyle("MedReg");
                fmtStr_id_36.Spans.Add(spn_id_34);
                spn_id_35.SetBinding(global::Xamarin.Forms.Span.TextProperty, new global::Xamarin.Forms.Binding("LePhiText"));
                spn_id_35.Style = FindStyle("MedLight");
                spn_id_35.TextColor = global::Xamarin.Forms.Color.FromHex("#7588E2");
                fmtStr_id_36.Spans.Add(spn_id_35);
                label_id_32.FormattedText = fmtStr_id_36;
                layout_default_id_49.Children.Add(label_id_32);
                layout_default_id_3.Children.Add(layout_default_id_49);
                // The grid is attached only after all its children are in place, and the root is
                // returned fully assembled.
                ss_default_id_15.Children.Add(layout_default_id_3);
                return ss_default_id_15;
            }

            /// <summary>
            /// Goes through parentValues in order and asks each BindableObject's NameScope for the
            /// name. Elements without a scope are skipped through the ?. call. The first non-null
            /// match wins, so a name that is used at several levels resolves to the nearest one.
            /// </summary>
            private object FindReference(string name) {
                foreach (object parent in parentValues) {
                    if (parent is global::Xamarin.Forms.BindableObject bindable) {
                        object found = global::Xamarin.Forms.Internals.NameScope.GetNameScope(bindable)?.FindByName(name);
                        if (found != null)
                            return found;
                    }
                }
                // Reached when no scope knows the name, or when parentValues is empty.
                return null;
            }

            /// <summary>
            /// Checks the Resources of each VisualElement in parentValues, in order, and returns
            /// the first entry stored under the key. Only if none has it does it try the
            /// application's resources. A value stored under the key that is not a Style makes the
            /// cast throw InvalidCastException.
            /// </summary>
            private global::Xamarin.Forms.Style FindStyle(string key) {
                foreach (object parent in parentValues) {
                    // Elements with null Resources, and entries in parentValues that are not
                    // VisualElements, are passed over rather than stopping the search.
                    if (parent is global::Xamarin.Forms.VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
                        return (global::Xamarin.Forms.Style)value;
                }
                // It starts as null so that a missing Application.Current, missing application
                // Resources or a missing key all lead to a null return.
                object applicationValue = null;
                // If Current or its Resources is null, the ?. chain skips TryGetValue entirely and
                // applicationValue keeps its null.
                global::Xamarin.Forms.Application.Current?.Resources?.TryGetValue(key, out applicationValue);
                return (global::Xamarin.Forms.Style)applicationValue;
            }

            /// <summary>
            /// Creates a TranslateExtension with the key as Text, calls ProvideValue with no
            /// service provider, and casts the result to string. A result that is not a string
            /// makes the cast throw. Being static, it reads no per-row state, so the same key gives
            /// whatever the extension returns at the time of the call.
            /// </summary>
            private static string Translate(string text) {
                return (string)((global::Xamarin.Forms.Xaml.IMarkupExtension)new global::Infra.Common.Form.Helpers.TranslateExtension {
                    Text = text
                }).ProvideValue(null);
            }
        }
    }
}

#pragma warning restore 1591
