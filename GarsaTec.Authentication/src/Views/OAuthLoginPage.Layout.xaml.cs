/*
 * Builds the login page's visual tree in code: a header with a back control and title over a body
 * holding an email entry, Google and Facebook buttons, a message label and a loading image. All
 * behaviour comes from bindings to the page's binding context by property path (Email two-way, the
 * three commands, Message, IsShowMessage, IsLoading and IsLoaded), so that object must expose
 * those names. Text comes from TranslateExtension keys, and fonts and styles come from application
 * resources that may be absent.
 */
using Infra.Common.Form.Controls;
using Infra.Common.Form.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.Authentication.Views
{
    public partial class OAuthLoginPage : ContentPage
    {
        /// <summary>
        /// Used for both the page background and the header grid, so the strip behind the iOS
        /// safe-area inset matches the header.
        /// </summary>
        private static readonly Color HeaderColor = Color.FromHex("#2FA4E7");

        /// <summary>
        /// The page has no markup file, so the layout is built here in code: the account entry,
        /// one button per provider, the message and the spinner.
        /// </summary>
        private void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            BackgroundColor = HeaderColor;

            var root = new StackLayout
            {
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };
            root.Children.Add(CreateHeader());
            root.Children.Add(CreateBody());

            Content = root;
        }

        private View CreateHeader()
        {
            var header = new Grid
            {
                VerticalOptions = LayoutOptions.Start,
                RowSpacing = 0,
                ColumnSpacing = 0,
                BackgroundColor = HeaderColor
            };
            // One fixed 40-unit row, with a 50-unit column for the back control and a star column
            // that, being the only star column, takes all remaining width.
            header.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100, GridUnitType.Star) });

            var back = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            var backTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // The tap runs BackCommand from the binding context; if that path is missing the
            // binding fails silently and tapping does nothing.
            backTap.SetBinding(TapGestureRecognizer.CommandProperty, "BackCommand");
            back.GestureRecognizers.Add(backTap);
            back.Children.Add(new Label
            {
                Text = "\uF053",
                FontSize = 20,
                FontFamily = FindResource<string>("FontAwesomeSolid"),
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            });
            // Column 0, row 0; the title below goes into column 1, row 0.
            header.Children.Add(back, 0, 0);

            header.Children.Add(new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                Style = FindResource<Style>("LargeBold"),
                TextColor = Color.White,
                Text = Translate("Login")
            }, 1, 0);

            return header;
        }

        private View CreateBody()
        {
            var body = new StackLayout
            {
                Padding = new Thickness(10),
                Spacing = 10,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var emailEntry = new RoundBorderEntry
            {
                Placeholder = Translate("Enter_email"),
                PlaceholderColor = Color.Gray,
                TextColor = Color.Black,
                FontSize = 14,
                PadingBottom = 10,
                PadingLeft = 10,
                PadingTop = 10,
                PadingRight = 10,
                BackgroundColor = Color.White,
                HeightRequest = 45,
                ConerRadius = 20,
                BorderColor = Color.Gray,
                BorderWidth = 1,
                KeyboardType = KeyboardTypes.Email,
                KeyboardAction = KeyboardActions.Done,
                IsSpellCheckEnabled = false,
                IsTextPredictionEnabled = false
            };
            // Two-way, so typed text is written back to Email and changes to Email refresh the
            // entry.
            emailEntry.SetBinding(Entry.TextProperty, "Email", BindingMode.TwoWay);
            body.Children.Add(emailEntry);

            // Each provider button differs only in label, background hex and command path.
            body.Children.Add(CreateProviderButton("Google", "#DB4437", "GoogleLoginCommand"));
            body.Children.Add(CreateProviderButton("Facebook", "#3B5998", "FacebookLoginCommand"));

            var message = new Label
            {
                TextColor = Color.Red,
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Center,
                FontFamily = FindResource<string>("SanSemiBold")
            };
            message.SetBinding(Label.TextProperty, "Message");
            // Visibility is bound separately from the text, so a message can be set but stay
            // hidden until IsShowMessage is true.
            message.SetBinding(VisualElement.IsVisibleProperty, "IsShowMessage");
            body.Children.Add(message);

            var loadingImage = new FFImageLoading.Forms.CachedImage
            {
                Source = "ic_startup",
                HeightRequest = 20,
                WidthRequest = 20,
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Center
            };
            loadingImage.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");
            body.Children.Add(loadingImage);

            return body;
        }

        private static Button CreateProviderButton(string text, string color, string commandPath)
        {
            var button = new Button
            {
                Text = text,
                TextColor = Color.White,
                BackgroundColor = Color.FromHex(color),
                CornerRadius = 20,
                HeightRequest = 45
            };
            button.SetBinding(Button.CommandProperty, commandPath);
            // Every provider button shares the IsLoaded flag, so all are enabled or disabled
            // together.
            button.SetBinding(VisualElement.IsEnabledProperty, "IsLoaded");
            return button;
        }

        private static string Translate(string key)
        {
            // Calls the markup extension directly with a null service provider; the `as` cast
            // gives null if the result is not a string.
            return ((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null) as string;
        }

        /// <summary>
        /// Returns default(T) when there is no current application, the key is absent or the value
        /// has another type. For example, a missing "LargeBold" gives a null Style and the title
        /// keeps the default look.
        /// </summary>
        private static T FindResource<T>(string key)
        {
            object value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value) && value is T)
            {
                return (T)value;
            }
            return default(T);
        }
    }
}
