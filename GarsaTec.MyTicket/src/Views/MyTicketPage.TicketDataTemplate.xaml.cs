/*
 * Builds, in code, the view tree for one ticket row on MyTicketPage, returned as a StackLayout
 * that holds a four-column-wide grid. Bindings with no source resolve against the row's ticket
 * item, while bindings whose source is the element named "cov" reach that element's BindingContext
 * for the tap command and the shared caption texts. Styles, colours of text styles and the icon
 * font come from FindStaticResource, which checks the page dictionary before the application one.
 * The element "cov" is looked up at the moment LoadDataTemplate runs, so it must already be
 * registered in the page's name scope by then.
 */
using Xamarin.Forms;

namespace GarsaTec.MyTicket.Views
{
	public partial class MyTicketPage : Infra.Common.Views.ChildContentPage
	{
		/// <summary>
		/// Each call creates a fresh set of views and bindings, so every row gets its own
		/// instances. The only shared object is the "cov" element, captured here and used as the
		/// binding source in several places.
		/// </summary>
		object LoadDataTemplate ()
		{
			var cov = this.FindByName<object> ("cov");

			var root = new StackLayout {
				Margin = new Thickness (0.0),
				Spacing = 0
			};
			var tap = new TapGestureRecognizer {
				NumberOfTapsRequired = 1
			};
			// The command path starts at "cov" and goes through its BindingContext, so tapping a
			// row invokes a command on the page-level context, not on the item.
			tap.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("BindingContext.TapVeDienTuCommand", source: cov));
			// The "." path binds the parameter to the row's whole BindingContext, so the command
			// receives the ticket item itself.
			tap.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding ("."));
			root.GestureRecognizers.Add (tap);

			var grid = new Grid {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness (0, 5)
			};
			// Row 0 is one unit high and holds only the separator, so that row's height sets the
			// line thickness. Rows 1 to 4 size to their content.
			grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (1) });
			grid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			// Column 0 is a fixed 40 units for the icon, column 1 takes the remaining width for
			// the text labels, and column 2 sizes to the right-aligned seat, type and price views.
			grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (40) });
			grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });

			var separator = new BoxView {
				Color = new Color (0.9411764740943909, 0.9411764740943909, 0.9411764740943909, 1.0),
				WidthRequest = 1,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetRow (separator, 0);
			Grid.SetColumn (separator, 0);
			// Spanning all three columns makes the separator run the full width of the row.
			Grid.SetColumnSpan (separator, 3);
			grid.Children.Add (separator);

			var icon = new FFImageLoading.Forms.CachedImage {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness (5.0, 5.0, 5.0, 5.0),
				Aspect = Aspect.AspectFill
			};
			icon.SetBinding (FFImageLoading.Forms.CachedImage.SourceProperty, new Binding ("Icon"));
			Grid.SetRow (icon, 1);
			Grid.SetColumn (icon, 0);
			// The icon spans rows 1 to 3, so it sits beside the three text labels in column 1.
			Grid.SetRowSpan (icon, 3);
			grid.Children.Add (icon);

			var lblHoTen = new Label {
				HorizontalTextAlignment = TextAlignment.Start,
				Style = (Style)FindStaticResource ("MedReg")
			};
			lblHoTen.SetBinding (Label.TextProperty, new Binding ("HoTen"));
			Grid.SetRow (lblHoTen, 1);
			Grid.SetColumn (lblHoTen, 1);
			grid.Children.Add (lblHoTen);

			var lblDoiTuong = new Label {
				HorizontalTextAlignment = TextAlignment.Start,
				Style = (Style)FindStaticResource ("MedLight"),
				VerticalTextAlignment = TextAlignment.Center
			};
			lblDoiTuong.SetBinding (Label.TextProperty, new Binding ("DoiTuongText"));
			Grid.SetRow (lblDoiTuong, 2);
			Grid.SetColumn (lblDoiTuong, 1);
			grid.Children.Add (lblDoiTuong);

			var lblGiayTo = new Label {
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Start,
				Style = (Style)FindStaticResource ("MedReg")
			};
			lblGiayTo.SetBinding (Label.TextProperty, new Binding ("GiayTo"));
			Grid.SetRow (lblGiayTo, 3);
			Grid.SetColumn (lblGiayTo, 1);
			grid.Children.Add (lblGiayTo);

			var seatLayout = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.End,
				Spacing = 0
			};

			// The seat text alternates captions read from the page-level context with values from
			// the item, joined by single spaces. For example, ToaXeText "A", ToaSo "3", ChoSoText
			// "B" and ChoSo "12" display as "A 3 B 12".
			var toaXeSpan = new Span ();
			toaXeSpan.SetBinding (Span.TextProperty, new Binding ("BindingContext.ToaXeText", source: cov));
			var toaSoSpan = new Span ();
			toaSoSpan.SetBinding (Span.TextProperty, new Binding ("ToaSo"));
			var choSoTextSpan = new Span ();
			choSoTextSpan.SetBinding (Span.TextProperty, new Binding ("BindingContext.ChoSoText", source: cov));
			var choSoSpan = new Span ();
			choSoSpan.SetBinding (Span.TextProperty, new Binding ("ChoSo"));
			var seatText = new FormattedString ();
			seatText.Spans.Add (toaXeSpan);
			seatText.Spans.Add (new Span { Text = " " });
			seatText.Spans.Add (toaSoSpan);
			seatText.Spans.Add (new Span { Text = " " });
			seatText.Spans.Add (choSoTextSpan);
			seatText.Spans.Add (new Span { Text = " " });
			seatText.Spans.Add (choSoSpan);

			var lblSeat = new Label {
				VerticalOptions = LayoutOptions.CenterAndExpand,
				LineBreakMode = LineBreakMode.WordWrap,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				HorizontalTextAlignment = TextAlignment.End,
				VerticalTextAlignment = TextAlignment.Center,
				Style = (Style)FindStaticResource ("MedReg"),
				FormattedText = seatText
			};
			seatLayout.Children.Add (lblSeat);

			var ticketLayout = new StackLayout {
				Spacing = 0,
				Orientation = StackOrientation.Horizontal,
				Margin = new Thickness (2.0, 0.0, 0.0, 0.0)
			};
			// When IsShowIconTicket is false, the whole group after the seat text is hidden,
			// whatever the flags of its children are.
			ticketLayout.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsShowIconTicket"));

			var lblSlash = new Label {
				Style = (Style)FindStaticResource ("MedReg"),
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.End,
				Text = " / "
			};
			ticketLayout.Children.Add (lblSlash);

			var lblTaiVe = new Label {
				Style = (Style)FindStaticResource ("MedReg"),
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.End,
				TextColor = new Color (0.09803921729326248, 0.5764706134796143, 0.8509804010391235, 1.0)
			};
			lblTaiVe.SetBinding (Label.TextProperty, new Binding ("TaiVeText"));
			// This label and lblChuaTaiVe show the same TaiVeText in different colours. Their
			// visibility comes from two separate flags, so the item must keep IsDownloadedPDF and
			// IsNotDownloadedPDF opposite, or both labels or neither will show.
			lblTaiVe.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsDownloadedPDF"));
			ticketLayout.Children.Add (lblTaiVe);

			var lblChuaTaiVe = new Label {
				Style = (Style)FindStaticResource ("MedReg"),
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.End,
				TextColor = Color.Red
			};
			lblChuaTaiVe.SetBinding (Label.TextProperty, new Binding ("TaiVeText"));
			lblChuaTaiVe.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsNotDownloadedPDF"));
			ticketLayout.Children.Add (lblChuaTaiVe);

			var lblDownloadIcon = new Label {
				Text = "\uf56d",
				Margin = new Thickness (3.0, 0.0, 0.0, 0.0),
				FontSize = 18,
				FontFamily = (string)FindStaticResource ("FontAwesomeSolid"),
				TextColor = new Color (0.09803921729326248, 0.5764706134796143, 0.8509804010391235, 1.0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Center
			};
			lblDownloadIcon.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsNotDownloadedPDF"));
			ticketLayout.Children.Add (lblDownloadIcon);

			var imgTicket = new FFImageLoading.Forms.CachedImage {
				Source = new FileImageSource {
					File = "ticket_menu"
				},
				VerticalOptions = LayoutOptions.FillAndExpand,
				WidthRequest = 16,
				HorizontalOptions = LayoutOptions.End,
				Margin = new Thickness (3.0, 0.0, 0.0, 0.0)
			};
			imgTicket.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsDownloadedPDF"));
			ticketLayout.Children.Add (imgTicket);

			var imgProgress = new FFImageLoading.Forms.CachedImage {
				Source = new FileImageSource {
					File = "ic_startup"
				},
				VerticalOptions = LayoutOptions.FillAndExpand,
				WidthRequest = 16,
				HorizontalOptions = LayoutOptions.End,
				Margin = new Thickness (3.0, 0.0, 0.0, 0.0)
			};
			// The progress image follows its own flag, so it can appear together with either
			// download state.
			imgProgress.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsShowProgressBar"));
			ticketLayout.Children.Add (imgProgress);

			seatLayout.Children.Add (ticketLayout);
			Grid.SetRow (seatLayout, 1);
			Grid.SetColumn (seatLayout, 2);
			grid.Children.Add (seatLayout);

			var lblLoaiCho = new Label {
				Style = (Style)FindStaticResource ("MedLight"),
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.End
			};
			lblLoaiCho.SetBinding (Label.TextProperty, new Binding ("TenLoaiChoText"));
			Grid.SetRow (lblLoaiCho, 2);
			Grid.SetColumn (lblLoaiCho, 2);
			grid.Children.Add (lblLoaiCho);

			var priceLayout = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0,
				Margin = new Thickness (0.0)
			};

			// The first price is struck through and the second is coloured, separated by two
			// spaces. For example, GiaVeText "100" and TienThuText "80" display "100" crossed out,
			// then "  80".
			var giaVeSpan = new Span {
				TextDecorations = TextDecorations.Strikethrough
			};
			giaVeSpan.SetBinding (Span.TextProperty, new Binding ("GiaVeText"));
			var tienThuSpan = new Span {
				TextColor = new Color (0.4588235318660736, 0.5333333611488342, 0.886274516582489, 1.0)
			};
			tienThuSpan.SetBinding (Span.TextProperty, new Binding ("TienThuText"));
			var priceText = new FormattedString ();
			priceText.Spans.Add (giaVeSpan);
			priceText.Spans.Add (new Span { Text = "  " });
			priceText.Spans.Add (tienThuSpan);

			var lblPrice = new Label {
				HorizontalOptions = LayoutOptions.EndAndExpand,
				LineBreakMode = LineBreakMode.WordWrap,
				VerticalOptions = LayoutOptions.FillAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.End,
				Margin = new Thickness (0.0, 0.0, 0.0, 0.0),
				FormattedText = priceText
			};
			priceLayout.Children.Add (lblPrice);
			Grid.SetRow (priceLayout, 3);
			Grid.SetColumn (priceLayout, 2);
			grid.Children.Add (priceLayout);

			var lblTraVe = new Label {
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.End,
				Style = (Style)FindStaticResource ("MedReg"),
				TextColor = Color.Red
			};
			lblTraVe.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsShowMesageTraVe"));
			// The text comes from the page-level context, so every row shows the same message.
			// Only its visibility depends on the item.
			lblTraVe.SetBinding (Label.TextProperty, new Binding ("BindingContext.VeDaTraLaiText", source: cov));
			Grid.SetRow (lblTraVe, 4);
			Grid.SetColumn (lblTraVe, 1);
			// Row 4 spans columns 1 and 2, so the message starts under the text labels and extends
			// to the right edge.
			Grid.SetColumnSpan (lblTraVe, 2);
			grid.Children.Add (lblTraVe);

			root.Children.Add (grid);
			return root;
		}

		/// <summary>
		/// Looks up the key in the page's own Resources first, then in the application's resources,
		/// and returns null when neither has it. Callers cast the result, so a missing key gives a
		/// null Style (the label falls back to its default look). A key holding a different type
		/// throws InvalidCastException at the cast.
		/// </summary>
		object FindStaticResource (string key)
		{
			// Checking the page first lets a page-level entry override an application entry with
			// the same key.
			if (Resources != null && Resources.TryGetValue (key, out var value))
				return value;
			if (Application.Current != null && Application.Current.Resources.TryGetValue (key, out value))
				return value;
			// A null return is not an error here; callers accept it as "no style" or "default
			// font".
			return null;
		}
	}
}
