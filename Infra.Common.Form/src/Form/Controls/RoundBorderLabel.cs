/*
 * Keeps the four Pading values and the Label's Padding in step: whenever one of them changes,
 * OnPadingChanged rebuilds Padding from all four. BgrColor, BorderWidth and ConerRadius are only
 * stored here for the platform renderer to draw the background.
 */
using Xamarin.Forms;

namespace Infra.Common.Form.Controls
{
    /// <summary>
    /// Label on a rounded background (BgrColor, ConerRadius, BorderWidth, drawn by the platform
    /// renderer). The Pading values set the space between the background edge and the text.
    /// </summary>
    public class RoundBorderLabel : Label
    {
        public static readonly BindableProperty BgrColorProperty =
            BindableProperty.Create(nameof(BgrColor), typeof(Color), typeof(RoundBorderLabel), Color.Default);

        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(RoundBorderLabel), 0d);

        public static readonly BindableProperty ConerRadiusProperty =
            BindableProperty.Create(nameof(ConerRadius), typeof(double), typeof(RoundBorderLabel), 0d);

        /// <summary>
        /// All four Pading properties share one callback, so changing any side recomputes the whole
        /// Thickness.
        /// </summary>
        public static readonly BindableProperty PadingLeftProperty =
            BindableProperty.Create(nameof(PadingLeft), typeof(double), typeof(RoundBorderLabel), 0d,
                propertyChanged: OnPadingChanged);

        public static readonly BindableProperty PadingTopProperty =
            BindableProperty.Create(nameof(PadingTop), typeof(double), typeof(RoundBorderLabel), 0d,
                propertyChanged: OnPadingChanged);

        public static readonly BindableProperty PadingRightProperty =
            BindableProperty.Create(nameof(PadingRight), typeof(double), typeof(RoundBorderLabel), 0d,
                propertyChanged: OnPadingChanged);

        public static readonly BindableProperty PadingBottomProperty =
            BindableProperty.Create(nameof(PadingBottom), typeof(double), typeof(RoundBorderLabel), 0d,
                propertyChanged: OnPadingChanged);

        public Color BgrColor
        {
            get { return (Color) GetValue(BgrColorProperty); }
            set { SetValue(BgrColorProperty, value); }
        }

        public double BorderWidth
        {
            get { return (double) GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }

        public double ConerRadius
        {
            get { return (double) GetValue(ConerRadiusProperty); }
            set { SetValue(ConerRadiusProperty, value); }
        }

        public double PadingLeft
        {
            get { return (double) GetValue(PadingLeftProperty); }
            set { SetValue(PadingLeftProperty, value); }
        }

        public double PadingTop
        {
            get { return (double) GetValue(PadingTopProperty); }
            set { SetValue(PadingTopProperty, value); }
        }

        public double PadingRight
        {
            get { return (double) GetValue(PadingRightProperty); }
            set { SetValue(PadingRightProperty, value); }
        }

        public double PadingBottom
        {
            get { return (double) GetValue(PadingBottomProperty); }
            set { SetValue(PadingBottomProperty, value); }
        }

        /// <summary>
        /// Reads all four current values instead of only newVal, so setting PadingLeft to 8 and
        /// then PadingTop to 4 gives Thickness(8, 4, 0, 0) and keeps the earlier side.
        /// </summary>
        private static void OnPadingChanged(BindableObject bindable, object oldVal, object newVal)
        {
            var label = (RoundBorderLabel) bindable;
            // Overwrites Padding completely, so a value assigned to Padding directly lasts only
            // until the next Pading change.
            label.Padding = new Thickness(label.PadingLeft, label.PadingTop, label.PadingRight, label.PadingBottom);
        }
    }
}
