/*
 * Builds, in code, one row of the payment-method list on the PhuongThucThanhToan page: a top
 * separator line, an icon, a title, a description and an optional pair of card choices shown as
 * radio-style frames. The page sets root and parentValues, and then calls LoadDataTemplate once
 * for each row. Text, icon, background colour and card-panel visibility bind to the row's own
 * item. The row tap, both card taps and the radio dots bind to the BindingContext of the element
 * named "cov". FindReference finds that element and FindResource finds the styles, both by walking
 * parentValues.
 */
using FFImageLoading.Forms;
using Infra.Common.Form.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace GarsaTec.CheckOut.Views
{
	public partial class PhuongThucThanhToan : ContentPage
	{
		sealed partial class PaymentMethodRowTemplate
		{
			/// <summary>
			/// The page that owns the template; set by the page when it builds the list.
			/// </summary>
			internal PhuongThucThanhToan root;

			/// <summary>
			/// The template and its enclosing elements, nearest first, searched by FindReference
			/// and FindResource.
			/// </summary>
			internal object[] parentValues;

			/// <summary>
			/// Returns a new, unshared view tree on each call, so every row gets its own controls.
			/// parentValues must already be set, because FindReference and FindResource loop over
			/// it, and a null array throws there.
			/// </summary>
			internal object LoadDataTemplate()
			{
				// This local root hides the root field, so the field is not used anywhere in this
				// method.
				var root = new StackLayout
				{
					Spacing = 0,
					Margin = new Thickness(0)
				};
				// A separate name scope for each row keeps names registered inside one row apart
				// from those of other rows and of the page.
				NameScope.SetNameScope(root, new NameScope());

				var itemTap = new TapGestureRecognizer();
				// The source is the element named "cov", so the path reads that element's
				// BindingContext and not the row item. If no such element is found, the source is
				// null.
				itemTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ItemSelectedCommand", source: FindReference("cov")));
				itemTap.NumberOfTapsRequired = 1;
				// The path "." passes the row's own item as the command argument, so the shared
				// command can tell which method was tapped.
				itemTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				root.GestureRecognizers.Add(itemTap);

				// Each row starts with this 1-unit line, so separators fall between rows, with one
				// above the first row.
				var separator = new BoxView
				{
					Margin = new Thickness(0, 0, 0, 0),
					Color = new Color(0.7607843279838562, 0.9098039269447327, 1.0, 1.0),
					HeightRequest = 1,
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				root.Children.Add(separator);

				var grid = new Grid
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Padding = new Thickness(5, 8)
				};
				// The background comes from the item's BackGroundColor property, so the item can
				// give a row its own colour.
				grid.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BackGroundColor"));
				grid.RowSpacing = 0;
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				// Layout: three Auto rows in a fixed 80-unit first column and a star column that
				// takes the remaining width.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

				var icon = new CachedImage
				{
					WidthRequest = 80,
					Aspect = Aspect.AspectFit
				};
				Grid.SetRow(icon, 0);
				Grid.SetColumn(icon, 0);
				// The icon spans all three rows, so the title, description and card panel stack
				// beside it in column 1.
				Grid.SetRowSpan(icon, 3);
				icon.SetBinding(CachedImage.SourceProperty, new Binding("Icon"));
				icon.Margin = new Thickness(5);
				grid.Children.Add(icon);

				var title = new Label();
				Grid.SetRow(title, 0);
				Grid.SetColumn(title, 1);
				title.SetBinding(Label.TextProperty, new Binding("TieuDe"));
				title.HorizontalTextAlignment = TextAlignment.Start;
				title.VerticalTextAlignment = TextAlignment.Center;
				title.LineBreakMode = LineBreakMode.WordWrap;
				// FindResource returns null when the key exists nowhere, and the cast then sets a
				// null Style instead of throwing.
				title.Style = (Style)FindResource("SmallBold");
				title.TextColor = new Color(0.41960784792900085, 0.5372549295425415, 0.6470588445663452, 1.0);
				grid.Children.Add(title);

				var description = new Label();
				Grid.SetRow(description, 1);
				Grid.SetColumn(description, 1);
				description.SetBinding(Label.TextProperty, new Binding("MoTa"));
				description.HorizontalTextAlignment = TextAlignment.Start;
				description.VerticalTextAlignment = TextAlignment.Center;
				description.LineBreakMode = LineBreakMode.WordWrap;
				description.Style = (Style)FindResource("SmallReg");
				grid.Children.Add(description);

				var cardOptions = new StackLayout
				{
					Spacing = 0,
					Margin = new Thickness(0),
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				Grid.SetRow(cardOptions, 2);
				Grid.SetColumn(cardOptions, 1);
				// When IsShowTheNoiDia_QuocTe is false, the whole card panel in row 2 is hidden.
				cardOptions.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShowTheNoiDia_QuocTe"));

				var domesticFrame = new Frame
				{
					HasShadow = false,
					BorderColor = Color.LightGray,
					CornerRadius = 10,
					Padding = new Thickness(5),
					Margin = new Thickness(0, 3, 0, 5)
				};
				var domesticTap = new TapGestureRecognizer();
				// Unlike the row tap, this command gets no CommandParameter.
				domesticTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.TapTheNoiDiaCommand", source: FindReference("cov")));
				domesticTap.NumberOfTapsRequired = 1;
				domesticFrame.GestureRecognizers.Add(domesticTap);

				var domesticRow = new StackLayout
				{
					Spacing = 0,
					Margin = new Thickness(0),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Orientation = StackOrientation.Horizontal
				};
				var domesticRadio = CreateRadioFrame();
				var domesticDot = CreateRadioDot();
				// The dot's visibility reads IsCheckedTheNoiDia from the "cov" element's context
				// and not from the row item.
				domesticDot.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsCheckedTheNoiDia", source: FindReference("cov")));
				domesticRadio.Content = domesticDot;
				domesticRow.Children.Add(domesticRadio);

				var domesticImage = new Image
				{
					Source = "the_noi_dia",
					HeightRequest = 15,
					WidthRequest = 25,
					HorizontalOptions = LayoutOptions.Start,
					Margin = new Thickness(5, 0)
				};
				domesticRow.Children.Add(domesticImage);

				// The translated text is looked up once, when the row is built, and assigned, not
				// bound.
				var domesticLabel = new Label
				{
					Text = (string)new TranslateExtension { Text = "The_atm_noi_dia" }.ProvideValue(null),
					HorizontalTextAlignment = TextAlignment.Start,
					LineBreakMode = LineBreakMode.WordWrap
				};
				domesticLabel.Style = (Style)FindResource("SmallReg");
				domesticLabel.Margin = new Thickness(0, 5, 2, 5);
				domesticRow.Children.Add(domesticLabel);
				domesticFrame.Content = domesticRow;
				cardOptions.Children.Add(domesticFrame);

				var internationalFrame = new Frame
				{
					HasShadow = false,
					BorderColor = Color.LightGray,
					CornerRadius = 10,
					Padding = new Thickness(5)
				};
				var internationalTap = new TapGestureRecognizer();
				internationalTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.TapTheQuocTeCommand", source: FindReference("cov")));
				internationalTap.NumberOfTapsRequired = 1;
				internationalFrame.GestureRecognizers.Add(internationalTap);

				var internationalRow = new StackLayout
				{
					Spacing = 0,
					Margin = new Thickness(0),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Orientation = StackOrientation.Horizontal
				};
				// This choice mirrors the domestic one, but uses TapTheQuocTeCommand,
				// IsCheckedTheQuocTe, a larger image and different margins.
				var internationalRadio = CreateRadioFrame();
				var internationalDot = CreateRadioDot();
				internationalDot.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsCheckedTheQuocTe", source: FindReference("cov")));
				internationalRadio.Content = internationalDot;
				internationalRow.Children.Add(internationalRadio);

				var internationalImage = new Image
				{
					Source = "the_quoc_te",
					Aspect = Aspect.AspectFit,
					HeightRequest = 25,
					WidthRequest = 45,
					Margin = new Thickness(5, 0)
				};
				internationalRow.Children.Add(internationalImage);

				var internationalLabel = new Label
				{
					Text = (string)new TranslateExtension { Text = "The_quoc_te" }.ProvideValue(null),
					HorizontalTextAlignment = TextAlignment.Start,
					LineBreakMode = LineBreakMode.WordWrap
				};
				internationalLabel.Style = (Style)FindResource("SmallReg");
				internationalLabel.Margin = new Thickness(5, 5, 5, 5);
				internationalRow.Children.Add(internationalLabel);
				internationalFrame.Content = internationalRow;
				cardOptions.Children.Add(internationalFrame);

				grid.Children.Add(cardOptions);
				root.Children.Add(grid);
				return root;
			}

			/// <summary>
			/// Builds the 15×15 white ring of a radio mark. Its 1-unit padding leaves room for the
			/// 8×8 dot from CreateRadioDot.
			/// </summary>
			static Frame CreateRadioFrame()
			{
				return new Frame
				{
					Margin = new Thickness(2, 0, 0, 0),
					HeightRequest = 15,
					BackgroundColor = Color.White,
					Padding = new Thickness(1),
					WidthRequest = 15,
					CornerRadius = 10,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					HorizontalOptions = LayoutOptions.Start,
					HasShadow = false,
					BorderColor = new Color(0.18431372940540314, 0.6431372761726379, 0.9058823585510254, 1.0)
				};
			}

			/// <summary>
			/// Builds the filled inner dot. Its colour matches the ring border from
			/// CreateRadioFrame, and callers show or hide it to show the checked state.
			/// </summary>
			static Frame CreateRadioDot()
			{
				return new Frame
				{
					Margin = new Thickness(1),
					HeightRequest = 8,
					WidthRequest = 8,
					BackgroundColor = new Color(0.18431372940540314, 0.6431372761726379, 0.9058823585510254, 1.0),
					CornerRadius = 8,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					HorizontalOptions = LayoutOptions.Start,
					HasShadow = false,
					BorderColor = new Color(0.18431372940540314, 0.6431372761726379, 0.9058823585510254, 1.0)
				};
			}

			/// <summary>
			/// Checks the entries of parentValues in order and returns the first element with the
			/// given name from any name scope found. It returns null if no scope has that name.
			/// </summary>
			object FindReference(string name)
			{
				foreach (var parent in parentValues)
				{
					if (parent is BindableObject bindable)
					{
						// Entries with no name scope give null here and are skipped instead of
						// throwing.
						var found = NameScope.GetNameScope(bindable)?.FindByName(name);
						if (found != null)
							return found;
					}
				}
				return null;
			}

			/// <summary>
			/// Returns the value from the first VisualElement in parentValues whose own Resources
			/// holds the key. Merged or inherited dictionaries are checked only as far as
			/// TryGetValue itself checks them.
			/// </summary>
			object FindResource(string key)
			{
				foreach (var parent in parentValues)
				{
					if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
						return value;
				}
				// Falls back to application-wide resources, and returns null if there is no
				// current application or the key is missing.
				if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
					return appValue;
				return null;
			}
		}
	}
}
