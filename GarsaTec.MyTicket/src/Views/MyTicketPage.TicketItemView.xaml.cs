/*
 * Builds in code the row view for one ticket entry and returns its root layout, typed as object.
 * The layout is a five-row, three-column grid inside a StackLayout. Most bindings use paths with
 * no source, so they read from the row's own BindingContext, the ticket item. The tap command and
 * the fixed captions use paths prefixed with BindingContext and the source cov, so they read from
 * cov's BindingContext instead. Bound flags on the item decide which download-state labels and
 * icons show, so the row changes as those properties change.
 */
using System;
using System.Reactive.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Infra.Common.Views;
using Prism.Navigation;
using MonkeyCache.FileStore;
using FFImageLoading.Forms;
using Infra.Common.Form.Resources;
using Infra.Common.Core.ViewModelBases;

namespace GarsaTec.MyTicket.Views
{
	public partial class MyTicketPage : ChildContentPage
	{
		#region private method

		private object CreateTicketItemView()
		{
			// The same colour object is reused for the downloaded-state text and the download
			// glyph, so both always match.
			var blue = Color.FromRgb(25, 147, 217);

			var root = new StackLayout
			{
				Margin = new Thickness(0),
				Spacing = 0
			};

			// The tap recognizer sits on the root, so a tap anywhere in the row fires it. The
			// command comes from cov's BindingContext, and the "." binding passes the tapped
			// ticket item itself as the command parameter.
			var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.TapVeDienTuCommand", source: cov));
			tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
			root.GestureRecognizers.Add(tap);

			var grid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0, 5)
			};
			// Row 0 has a fixed height of 1, so the separator placed there draws as a thin rule.
			// Rows 1 to 4 size to their content.
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			// Column 0 is a fixed 40 units wide for the icon. Column 1 takes the leftover width
			// for the text. Column 2 sizes to the seat, class and price content on the right.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

			// separator line
			var separator = new BoxView
			{
				Color = Color.FromRgb(240, 240, 240),
				WidthRequest = 1,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetRow(separator, 0);
			Grid.SetColumn(separator, 0);
			// Spanning all three columns lets the rule run across the whole row width.
			Grid.SetColumnSpan(separator, 3);
			grid.Children.Add(separator);

			var icon = new CachedImage
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(5, 5, 5, 5),
				Aspect = Aspect.AspectFill
			};
			icon.SetBinding(CachedImage.SourceProperty, new Binding("Icon"));
			Grid.SetRow(icon, 1);
			Grid.SetColumn(icon, 0);
			// The icon spans rows 1 to 3, beside the name, passenger-type and document lines. Its
			// 5-unit margin on each side leaves about 30 of the column's 40 units for the image.
			Grid.SetRowSpan(icon, 3);
			grid.Children.Add(icon);

			var nameLabel = new Label { HorizontalTextAlignment = TextAlignment.Start };
			Grid.SetRow(nameLabel, 1);
			Grid.SetColumn(nameLabel, 1);
			nameLabel.SetBinding(Label.TextProperty, new Binding("HoTen"));
			nameLabel.SetDynamicResource(Label.StyleProperty, "MedReg");
			grid.Children.Add(nameLabel);

			var passengerTypeLabel = new Label
			{
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center
			};
			Grid.SetRow(passengerTypeLabel, 2);
			Grid.SetColumn(passengerTypeLabel, 1);
			passengerTypeLabel.SetBinding(Label.TextProperty, new Binding("DoiTuongText"));
			passengerTypeLabel.SetDynamicResource(Label.StyleProperty, "MedLight");
			grid.Children.Add(passengerTypeLabel);

			var documentLabel = new Label
			{
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Start
			};
			Grid.SetRow(documentLabel, 3);
			Grid.SetColumn(documentLabel, 1);
			documentLabel.SetBinding(Label.TextProperty, new Binding("GiayTo"));
			documentLabel.SetDynamicResource(Label.StyleProperty, "MedReg");
			grid.Children.Add(documentLabel);

			var seatLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.End,
				Spacing = 0
			};
			Grid.SetRow(seatLayout, 1);
			Grid.SetColumn(seatLayout, 2);

			var seatLabel = new Label
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				LineBreakMode = LineBreakMode.WordWrap,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				HorizontalTextAlignment = TextAlignment.End,
				VerticalTextAlignment = TextAlignment.Center
			};
			seatLabel.SetDynamicResource(Label.StyleProperty, "MedReg");

			// The seat line is one FormattedString made of four bound spans with single spaces
			// between them. Two spans are captions read from cov's BindingContext; the other two
			// are this item's ToaSo and ChoSo. For example, captions "Car" and "Seat" with ToaSo
			// "3" and ChoSo "12" show as "Car 3 Seat 12".
			var seatText = new FormattedString();
			var carriageCaptionSpan = new Span();
			carriageCaptionSpan.SetBinding(Span.TextProperty, new Binding("BindingContext.ToaXeText", source: cov));
			seatText.Spans.Add(carriageCaptionSpan);
			seatText.Spans.Add(new Span { Text = " " });
			var carriageSpan = new Span();
			carriageSpan.SetBinding(Span.TextProperty, new Binding("ToaSo"));
			seatText.Spans.Add(carriageSpan);
			seatText.Spans.Add(new Span { Text = " " });
			var seatCaptionSpan = new Span();
			seatCaptionSpan.SetBinding(Span.TextProperty, new Binding("BindingContext.ChoSoText", source: cov));
			seatText.Spans.Add(seatCaptionSpan);
			seatText.Spans.Add(new Span { Text = " " });
			var seatSpan = new Span();
			seatSpan.SetBinding(Span.TextProperty, new Binding("ChoSo"));
			seatText.Spans.Add(seatSpan);
			seatLabel.FormattedText = seatText;
			seatLayout.Children.Add(seatLabel);

			var ticketIconLayout = new StackLayout
			{
				Spacing = 0,
				Orientation = StackOrientation.Horizontal,
				Margin = new Thickness(2, 0, 0, 0)
			};
			// IsShowIconTicket hides this whole group at once, whatever the download flags inside
			// it say.
			ticketIconLayout.SetBinding(IsVisibleProperty, new Binding("IsShowIconTicket"));

			var slashLabel = new Label
			{
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.End,
				Text = " / "
			};
			slashLabel.SetDynamicResource(Label.StyleProperty, "MedReg");
			ticketIconLayout.Children.Add(slashLabel);

			// Two labels share the TaiVeText binding and differ only in colour and in the flag
			// that shows them. IsDownloadedPDF shows the blue one, and IsNotDownloadedPDF shows
			// the red one. These are separate bound properties, so whether only one shows depends
			// on the item setting them consistently.
			var downloadedLabel = new Label
			{
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.End,
				TextColor = blue
			};
			downloadedLabel.SetDynamicResource(Label.StyleProperty, "MedReg");
			downloadedLabel.SetBinding(Label.TextProperty, new Binding("TaiVeText"));
			downloadedLabel.SetBinding(IsVisibleProperty, new Binding("IsDownloadedPDF"));
			ticketIconLayout.Children.Add(downloadedLabel);

			var notDownloadedLabel = new Label
			{
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.End,
				TextColor = Color.Red
			};
			notDownloadedLabel.SetDynamicResource(Label.StyleProperty, "MedReg");
			notDownloadedLabel.SetBinding(Label.TextProperty, new Binding("TaiVeText"));
			notDownloadedLabel.SetBinding(IsVisibleProperty, new Binding("IsNotDownloadedPDF"));
			ticketIconLayout.Children.Add(notDownloadedLabel);

			// The glyph comes from the font resource named FontAwesomeSolid, set just below, so
			// the character only renders as intended with that font. It is shown together with the
			// red label under the same IsNotDownloadedPDF flag.
			var downloadIconLabel = new Label
			{
				Text = "\uF56D",
				Margin = new Thickness(3, 0, 0, 0),
				FontSize = 18,
				TextColor = blue,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Center
			};
			downloadIconLabel.SetBinding(IsVisibleProperty, new Binding("IsNotDownloadedPDF"));
			downloadIconLabel.SetDynamicResource(Label.FontFamilyProperty, "FontAwesomeSolid");
			ticketIconLayout.Children.Add(downloadIconLabel);

			var ticketMenuImage = new CachedImage
			{
				Source = "ticket_menu",
				VerticalOptions = LayoutOptions.FillAndExpand,
				WidthRequest = 16,
				HorizontalOptions = LayoutOptions.End,
				Margin = new Thickness(3, 0, 0, 0)
			};
			// The menu image follows IsDownloadedPDF, so it appears together with the blue label.
			ticketMenuImage.SetBinding(IsVisibleProperty, new Binding("IsDownloadedPDF"));
			ticketIconLayout.Children.Add(ticketMenuImage);

			var progressImage = new CachedImage
			{
				Source = "ic_startup",
				VerticalOptions = LayoutOptions.FillAndExpand,
				WidthRequest = 16,
				HorizontalOptions = LayoutOptions.End,
				Margin = new Thickness(3, 0, 0, 0)
			};
			// The image is shown by its own flag, IsShowProgressBar, independent of the two
			// download flags. It can therefore appear alongside either state.
			progressImage.SetBinding(IsVisibleProperty, new Binding("IsShowProgressBar"));
			ticketIconLayout.Children.Add(progressImage);

			// The icon group is placed after the seat label in the same horizontal stack. This
			// puts the download state to the right of the seat text in row 1, column 2.
			seatLayout.Children.Add(ticketIconLayout);
			grid.Children.Add(seatLayout);

			var seatClassLabel = new Label
			{
				LineBreakMode = LineBreakMode.WordWrap,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.End
			};
			Grid.SetRow(seatClassLabel, 2);
			Grid.SetColumn(seatClassLabel, 2);
			seatClassLabel.SetBinding(Label.TextProperty, new Binding("TenLoaiChoText"));
			seatClassLabel.SetDynamicResource(Label.StyleProperty, "MedLight");
			grid.Children.Add(seatClassLabel);

			var priceLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0,
				Margin = new Thickness(0)
			};
			Grid.SetRow(priceLayout, 3);
			Grid.SetColumn(priceLayout, 2);

			var priceLabel = new Label
			{
				HorizontalOptions = LayoutOptions.EndAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.End,
				Margin = new Thickness(0, 0, 0, 0)
			};
			// The price line puts the struck-through GiaVeText first, then two spaces, then
			// TienThuText in its own colour. For example, with "500,000" and "450,000" it shows
			// the first crossed out, followed by the second.
			var priceText = new FormattedString();
			var originalPriceSpan = new Span { TextDecorations = TextDecorations.Strikethrough };
			originalPriceSpan.SetBinding(Span.TextProperty, new Binding("GiaVeText"));
			priceText.Spans.Add(originalPriceSpan);
			priceText.Spans.Add(new Span { Text = "  " });
			var paidPriceSpan = new Span { TextColor = Color.FromRgb(117, 136, 226) };
			paidPriceSpan.SetBinding(Span.TextProperty, new Binding("TienThuText"));
			priceText.Spans.Add(paidPriceSpan);
			priceLabel.FormattedText = priceText;
			priceLayout.Children.Add(priceLabel);
			grid.Children.Add(priceLayout);

			var refundLabel = new Label
			{
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.End,
				TextColor = Color.Red
			};
			// The refund notice sits alone in the last auto-height row. It spans the text and
			// right-hand columns, with its text right-aligned. Its text comes from cov's
			// BindingContext, but its visibility comes from the item's IsShowMesageTraVe.
			Grid.SetRow(refundLabel, 4);
			Grid.SetColumn(refundLabel, 1);
			Grid.SetColumnSpan(refundLabel, 2);
			refundLabel.SetBinding(IsVisibleProperty, new Binding("IsShowMesageTraVe"));
			refundLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.VeDaTraLaiText", source: cov));
			refundLabel.SetDynamicResource(Label.StyleProperty, "MedReg");
			grid.Children.Add(refundLabel);

			// The grid is the root's only child. The root is what carries the tap recognizer and
			// what the method returns.
			root.Children.Add(grid);
			return root;
		}

		#endregion
    }
}
