/*
 * Builds the password-recovery screen in code as a vertical stack of three parts: a header, a
 * scrolling body and a footer. Every dynamic value is a binding to a property path on the page's
 * binding context, so visibility, texts, colours and commands all come from there rather than from
 * this class. The body holds an email step and a reset step whose visibility is bound to separate
 * flags, and the page itself does not keep them exclusive. Shared helpers build the repeated field
 * titles, error labels and password inputs, and look up localized text and application resources.
 */
using Infra.Common.Form.Controls;
using Infra.Common.Form.Helpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.Authentication.Views
{
    public partial class ForgotPassword : ContentPage
    {
        /// <summary>
        /// Used for both the page background and the header grid so that the band the iOS safe area
        /// leaves above the content matches the header.
        /// </summary>
        private static readonly Color HeaderColor = Color.FromHex("#2FA4E7");

        /// <summary>
        /// Holds a reference to the page itself, set at the start of InitializeComponent.
        /// </summary>
        private ContentPage cov;

        /// <summary>
        /// The page has no markup file: the layout is built here in code.
        /// </summary>
        private void InitializeComponent()
        {
            cov = this;
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            BackgroundColor = HeaderColor;

            var root = new StackLayout
            {
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(0, 0, 0, -35),
                Padding = new Thickness(0, 0, 0, 35)
            };

            root.Children.Add(CreateHeader());
            root.Children.Add(CreateBody());
            root.Children.Add(CreateFooter());

            Content = root;
        }

        #region Header
        /// <summary>
        /// Builds a one-row grid with a 40-unit row, a fixed 50-unit column for the back glyph and
        /// a star column that takes all remaining width; with a single star column the weight of
        /// 100 has no effect beyond filling the rest.
        /// </summary>
        private View CreateHeader()
        {
            var header = new Grid
            {
                VerticalOptions = LayoutOptions.Start,
                RowSpacing = 0,
                ColumnSpacing = 0,
                Margin = new Thickness(0, 0, 0, 1),
                BackgroundColor = HeaderColor
            };
            header.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100, GridUnitType.Star) });

            var back = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            // The recognizer sits on the whole back stack rather than on the label, so taps
            // anywhere in the 50 by 40 cell run the bound GoBackCommand.
            var backTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            backTap.SetBinding(TapGestureRecognizer.CommandProperty, "GoBackCommand");
            back.GestureRecognizers.Add(backTap);
            // The glyph only renders correctly if the FontAwesomeSolid application resource
            // exists; otherwise FindResource returns null and the label falls back to the default
            // font.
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
            header.Children.Add(back, 0, 0);

            var title = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                Spacing = 0
            };
            title.Children.Add(new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                Style = FindResource<Style>("LargeBold"),
                TextColor = Color.White,
                BackgroundColor = Color.Transparent,
                Text = Translate("Fogot_Password")
            });
            // The title goes in column 1 and starts at the left edge of the star column, next to
            // the back glyph.
            header.Children.Add(title, 1, 0);

            return header;
        }
        #endregion

        #region Body
        /// <summary>
        /// Stacks, in order, the info frame, the status message frame, the reset panel and the
        /// email panel inside a ScrollView, so the fields stay reachable when the keyboard or a
        /// small screen cuts the height.
        /// </summary>
        private View CreateBody()
        {
            var scroll = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var content = new StackLayout
            {
                Padding = new Thickness(5),
                Margin = new Thickness(0),
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var infoFrame = new Frame
            {
                HasShadow = false,
                BackgroundColor = Color.FromHex("#D9EDF7"),
                Padding = new Thickness(5),
                Margin = new Thickness(5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = 5,
                Content = new Label
                {
                    Padding = new Thickness(5),
                    Text = Translate("Mes_Fogot_Password"),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.FromHex("#3A87AD"),
                    Style = FindResource<Style>("MedLight")
                }
            };
            // Shares the IsConfirmEmail flag with the email panel, so the explanation and the
            // email field appear and disappear together.
            infoFrame.SetBinding(VisualElement.IsVisibleProperty, "IsConfirmEmail");
            content.Children.Add(infoFrame);

            var messageLabel = new Label
            {
                Padding = new Thickness(5),
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                Style = FindResource<Style>("MedLight")
            };
            // Text and colour both come from the binding context, so the same frame can show
            // success or error styling depending on what the context sets.
            messageLabel.SetBinding(Label.TextProperty, "ThongBaoText");
            messageLabel.SetBinding(Label.TextColorProperty, "TextColorThongBao");

            var messageFrame = new Frame
            {
                HasShadow = false,
                Padding = new Thickness(5),
                Margin = new Thickness(5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = 5,
                Content = messageLabel
            };
            // The frame background is bound too, and visibility follows IsConfirmEmailError,
            // independent of the info frame above.
            messageFrame.SetBinding(VisualElement.BackgroundColorProperty, "Background");
            messageFrame.SetBinding(VisualElement.IsVisibleProperty, "IsConfirmEmailError");
            content.Children.Add(messageFrame);

            content.Children.Add(CreateResetPanel());
            content.Children.Add(CreateEmailPanel());

            scroll.Content = content;
            return scroll;
        }

        /// <summary>
        /// Builds the reset step: new password, confirmation and code, each followed by a red label
        /// bound to its own message path; the whole panel shows only while IsResetPassword is true.
        /// </summary>
        private View CreateResetPanel()
        {
            var panel = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Spacing = 0
            };
            // Visibility is bound on the panel, so its children need no flags of their own apart
            // from the show/hide pairs.
            panel.SetBinding(VisualElement.IsVisibleProperty, "IsResetPassword");

            #region New password
            panel.Children.Add(CreateFieldTitle("New_password", null));

            var newPasswordLayout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0)
            };
            // Two entries share the NewPassword path in TwoWay mode, one masked and one plain; the
            // context shows one at a time through IsNewPassword and IsNotNewPassword, and because
            // both write the same property the typed text carries over when they switch.
            newPasswordLayout.Children.Add(CreatePasswordEntry(true, "IsNewPassword", "NewPassword", "Enter_new_password"));
            newPasswordLayout.Children.Add(CreatePasswordEntry(false, "IsNotNewPassword", "NewPassword", "Enter_new_password"));
            // Added last so it is drawn above the overlapping entries and stays tappable.
            newPasswordLayout.Children.Add(CreateShowHideIcon("IsShowHideIconNewPassword", "ShowHideIconNewPassword", "ShowHideTapNewPasswordCommand"));
            panel.Children.Add(newPasswordLayout);

            panel.Children.Add(CreateMessageLabel("NewPasswordMsg"));
            #endregion

            #region Confirm password
            panel.Children.Add(CreateFieldTitle("Password_Confirm", null));

            var confirmPasswordLayout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Same masked and plain pair as the new-password field, bound to ConfirmPassword and
            // its own visibility flags.
            confirmPasswordLayout.Children.Add(CreatePasswordEntry(true, "IsConfirmPassword", "ConfirmPassword", "Enter_Password_Confirm"));
            confirmPasswordLayout.Children.Add(CreatePasswordEntry(false, "IsNotConfirmPassword", "ConfirmPassword", "Enter_Password_Confirm"));
            confirmPasswordLayout.Children.Add(CreateShowHideIcon("IsShowHideIconConfirmPassword", "ShowHideIconConfirmPassword", "ShowHideTapConfirmPasswordCommand"));
            panel.Children.Add(confirmPasswordLayout);

            panel.Children.Add(CreateMessageLabel("ConfirmPasswordMsg"));
            #endregion

            #region Confirmation code
            // The note is inserted as a literal span between the translated title and the red
            // asterisk.
            panel.Children.Add(CreateFieldTitle("Confirmation_code", " (6 số)"));

            var otpLayout = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(0),
                Padding = new Thickness(0, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal
            };

            // MaxLength caps the input at 6 characters; the numeric keyboard only limits what is
            // offered on screen, so the bound OtpCode is still plain text.
            var otpEntry = new RoundBorderEntry
            {
                Placeholder = Translate("Enter_confirmation_code"),
                PlaceholderColor = Color.Gray,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Start,
                FontSize = 14,
                Margin = new Thickness(5, 0, 5, 5),
                PadingBottom = 10,
                PadingLeft = 10,
                PadingTop = 10,
                PadingRight = 10,
                BackgroundColor = Color.White,
                HeightRequest = 45,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ConerRadius = 20,
                BorderColor = Color.Gray,
                KeepKeyboardShow = false,
                BorderWidth = 1,
                Keyboard = Keyboard.Numeric,
                KeyboardAction = KeyboardActions.Next,
                KeyboardType = KeyboardTypes.Number,
                DataValueType = DataType.Text,
                LeftIconPading = 5,
                MaxLength = 6
            };
            otpEntry.SetBinding(Entry.TextProperty, "OtpCode", BindingMode.TwoWay);
            otpLayout.Children.Add(otpEntry);

            var resendButton = new Button
            {
                Margin = new Thickness(0, 0, 5, 0),
                BackgroundColor = Color.Transparent,
                TextColor = Color.Black,
                FontSize = 11,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            // IsEnabled, the command and the caption are all bound, so the context can lock the
            // button and change its label.
            resendButton.SetBinding(VisualElement.IsEnabledProperty, "IsDisabledGuiMa");
            resendButton.SetBinding(Button.CommandProperty, "GuiMaXacNhanCommand");
            resendButton.SetBinding(Button.TextProperty, "GuiLaiMaText");
            otpLayout.Children.Add(resendButton);

            panel.Children.Add(otpLayout);

            panel.Children.Add(CreateMessageLabel("OtpMsg"));
            #endregion

            return panel;
        }

        /// <summary>
        /// Builds the email step as a grid with rows of 20, 45 and automatic height, holding the
        /// title, the entry and the error text, shown only while IsConfirmEmail is true.
        /// </summary>
        private View CreateEmailPanel()
        {
            var emailGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 30, 10, 10)
            };
            emailGrid.SetBinding(VisualElement.IsVisibleProperty, "IsConfirmEmail");
            emailGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            emailGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(45) });
            emailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            emailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var emailTitleText = new FormattedString();
            emailTitleText.Spans.Add(new Span { Text = Translate("Email") });
            // The red span marks the field as required, matching the asterisk CreateFieldTitle
            // adds to the reset fields.
            emailTitleText.Spans.Add(new Span { Text = " *", TextColor = Color.Red });
            var emailTitle = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = FindResource<Style>("SmallLight"),
                FormattedText = emailTitleText
            };
            emailGrid.Children.Add(emailTitle, 0, 0);

            // Spell checking and text prediction are off so the keyboard does not alter typed
            // addresses; the text flows TwoWay into Email.
            var emailEntry = new RoundBorderEntry
            {
                Placeholder = Translate("Enter_email"),
                PlaceholderColor = Color.LightGray,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Start,
                FontSize = 14,
                Margin = new Thickness(5, 0, 5, 5),
                PadingBottom = 10,
                PadingLeft = 10,
                PadingTop = 10,
                PadingRight = 10,
                BackgroundColor = Color.White,
                HeightRequest = 45,
                WidthRequest = 100,
                ConerRadius = 20,
                BorderColor = Color.Gray,
                KeepKeyboardShow = false,
                BorderWidth = 1,
                KeyboardType = KeyboardTypes.Text,
                KeyboardAction = KeyboardActions.Next,
                IsSpellCheckEnabled = false,
                IsTextPredictionEnabled = false
            };
            emailEntry.SetBinding(Entry.TextProperty, "Email", BindingMode.TwoWay);
            Grid.SetColumnSpan(emailEntry, 3);
            emailGrid.Children.Add(emailEntry, 0, 1);

            var emailMessage = new Label
            {
                Margin = new Thickness(10, 0, 5, 0),
                TextColor = Color.Red,
                FontSize = 12,
                FontFamily = FindResource<string>("SanSemiBold")
            };
            // Shows whatever EmailRegisterMsg holds; an empty or null value leaves the auto-height
            // row collapsed.
            emailMessage.SetBinding(Label.TextProperty, "EmailRegisterMsg");
            Grid.SetColumnSpan(emailMessage, 3);
            emailGrid.Children.Add(emailMessage, 0, 2);

            return emailGrid;
        }
        #endregion

        #region Footer
        /// <summary>
        /// Builds the bottom bar with a single rounded confirm button anchored at the end of the
        /// root stack.
        /// </summary>
        private View CreateFooter()
        {
            var footer = new StackLayout
            {
                Padding = new Thickness(6),
                BackgroundColor = Color.White,
                Spacing = 0,
                Margin = new Thickness(0),
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.End
            };

            var confirmFrame = new Frame
            {
                HasShadow = false,
                Margin = new Thickness(10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10),
                CornerRadius = 20
            };
            // Background and border are bound to the same path so the rounded frame looks like one
            // solid colour in any state.
            confirmFrame.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundLogin");
            confirmFrame.SetBinding(Frame.BorderColorProperty, "BackgroundLogin");

            // A tap recognizer on the frame makes the whole rounded area run XacNhanCommand, not
            // just the label.
            var confirmTap = new TapGestureRecognizer();
            confirmTap.SetBinding(TapGestureRecognizer.CommandProperty, "XacNhanCommand");
            confirmFrame.GestureRecognizers.Add(confirmTap);

            var confirmContent = new StackLayout { VerticalOptions = LayoutOptions.Center };

            var confirmLabel = new Label
            {
                FontSize = 16,
                FontFamily = FindResource<string>("SanMedBold"),
                Text = Translate("Confirm"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // The label and the loading image sit in the same stack, each shown by its own flag,
            // IsLoaded or IsLoading; if both are true both are drawn.
            confirmLabel.SetBinding(VisualElement.IsVisibleProperty, "IsLoaded");
            confirmLabel.SetBinding(Label.TextColorProperty, "BackgroundText");
            confirmContent.Children.Add(confirmLabel);

            // Uses the FFImageLoading cached image, with the image source given by name and fixed
            // at 20 by 20.
            var loadingImage = new FFImageLoading.Forms.CachedImage
            {
                Source = "ic_startup",
                HeightRequest = 20,
                WidthRequest = 20,
                Aspect = Aspect.AspectFill,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            loadingImage.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");
            confirmContent.Children.Add(loadingImage);

            confirmFrame.Content = confirmContent;
            footer.Children.Add(confirmFrame);

            return footer;
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Builds a title from spans: the translated key, then the note if one is given, then a red
        /// " *". For example, ("New_password", null) gives two spans, while ("Confirmation_code",
        /// note) gives three with the note in the middle.
        /// </summary>
        private static Label CreateFieldTitle(string key, string note)
        {
            var text = new FormattedString();
            text.Spans.Add(new Span { Text = Translate(key) });
            if (note != null)
            {
                text.Spans.Add(new Span { Text = note });
            }
            text.Spans.Add(new Span { Text = " *", TextColor = Color.Red });

            return new Label
            {
                Margin = new Thickness(10, 10, 0, 3),
                FontSize = 14,
                FontFamily = FindResource<string>("SanMedBold"),
                FormattedText = text
            };
        }

        /// <summary>
        /// Returns a red error label bound to the given path, indented 25 units to sit under the
        /// rounded entry; it shows no text while the bound value is null or empty.
        /// </summary>
        private static Label CreateMessageLabel(string path)
        {
            var label = new Label
            {
                Margin = new Thickness(25, 0, 0, 0),
                TextColor = Color.Red,
                FontSize = 12,
                FontFamily = FindResource<string>("SanSemiBold")
            };
            label.SetBinding(Label.TextProperty, path);
            return label;
        }

        /// <summary>
        /// Builds one of the two overlapping inputs of a show/hide pair. The right padding of 50
        /// matches the icon's width, so text never runs underneath the icon.
        /// </summary>
        private static RoundBorderEntry CreatePasswordEntry(bool isPassword, string visiblePath, string textPath, string placeholderKey)
        {
            var entry = new RoundBorderEntry
            {
                IsPassword = isPassword,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = Translate(placeholderKey),
                PlaceholderColor = Color.Gray,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Start,
                FontSize = 14,
                PadingBottom = 3,
                PadingLeft = 10,
                PadingTop = 3,
                PadingRight = 50,
                Margin = new Thickness(5, 0, 5, 0),
                BackgroundColor = Color.White,
                HeightRequest = 45,
                ConerRadius = 20,
                BorderColor = Color.Gray,
                BorderWidth = 1,
                KeyboardType = KeyboardTypes.Text,
                KeyboardAction = KeyboardActions.Next
            };
            entry.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
            entry.SetBinding(Entry.TextProperty, textPath, BindingMode.TwoWay);
            // Only the width is proportional: width 1 means 100% of the layout, while x 1, y 0.5
            // and height 45 stay absolute units, so the entry is offset 1 unit to the right and
            // 0.5 down, at a fixed 45-unit height.
            AbsoluteLayout.SetLayoutBounds(entry, new Rectangle(1, 0.5, 1, 45));
            AbsoluteLayout.SetLayoutFlags(entry, AbsoluteLayoutFlags.WidthProportional);
            return entry;
        }

        /// <summary>
        /// Builds the tappable icon of a show/hide pair; the source and the command both come from
        /// the binding context, so swapping the picture and switching entries are left to it.
        /// </summary>
        private static View CreateShowHideIcon(string visiblePath, string iconPath, string commandPath)
        {
            var holder = new StackLayout
            {
                Margin = new Thickness(0, 5, 5, 5),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // With PositionProportional, x is (layout width − 50) × 0.95 and y is (layout height −
            // 45) × 0.5. On a 400-wide layout x = 350 × 0.95 = 332.5, so the 50-wide holder ends
            // 17.5 units from the right edge, inside the entry's padding.
            AbsoluteLayout.SetLayoutBounds(holder, new Rectangle(0.95, 0.5, 50, 45));
            AbsoluteLayout.SetLayoutFlags(holder, AbsoluteLayoutFlags.PositionProportional);
            holder.SetBinding(VisualElement.IsVisibleProperty, visiblePath);

            var icon = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 25,
                WidthRequest = 25,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            icon.SetBinding(Image.SourceProperty, iconPath);

            // The tap is attached to the 25 by 25 image, not to the larger holder, so only taps on
            // the image itself run the command.
            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            icon.GestureRecognizers.Add(tap);

            holder.Children.Add(icon);
            return holder;
        }

        /// <summary>
        /// Uses the markup extension outside XAML by calling ProvideValue directly with no service
        /// provider; the "as" cast yields null if the result is not a string, which leaves the
        /// target text empty.
        /// </summary>
        private static string Translate(string key)
        {
            return ((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null) as string;
        }

        /// <summary>
        /// Searches only Application.Current.Resources, not the page's own resources. It returns
        /// default(T) (null for Style or string) when there is no current application, when the key
        /// is missing, or when the stored value is of another type, so a missing style quietly
        /// falls back to the control's defaults instead of throwing.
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
        #endregion
    }
}
