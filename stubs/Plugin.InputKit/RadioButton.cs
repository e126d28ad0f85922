// Stand-in for the Plugin.InputKit package: a radio button made of a mark and a caption; a tap checks it.
using System;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    /// <summary>
    /// Shows a mark label and a caption label side by side, with the bindable properties feeding
    /// them through their change callbacks; a tap only ever sets IsChecked to true, and each change
    /// of IsChecked swaps the mark's glyph and then raises Checked.
    /// </summary>
    public class RadioButton : ContentView
    {
        const string CheckedMark = "\u25C9", UncheckedMark = "\u25CB";

        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(RadioButton), false, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((RadioButton)b).OnIsCheckedChanged());

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(RadioButton), null,
                propertyChanged: (b, o, n) => ((RadioButton)b)._caption.Text = (string)n);

        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(RadioButton), Color.Default,
                propertyChanged: (b, o, n) => ((RadioButton)b)._mark.TextColor = (Color)n);

        public static readonly BindableProperty TextFontSizeProperty =
            BindableProperty.Create(nameof(TextFontSize), typeof(double), typeof(RadioButton), 14d,
                propertyChanged: (b, o, n) => ((RadioButton)b)._caption.FontSize = (double)n);

        readonly Label _mark = new Label { Text = UncheckedMark, VerticalTextAlignment = TextAlignment.Center };
        readonly Label _caption = new Label { VerticalTextAlignment = TextAlignment.Center };

        /// <summary>Raised whenever IsChecked changes, from a tap, code or a binding.</summary>
        public event EventHandler Checked;

        public RadioButton()
        {
            _mark.TextColor = Color;
            _caption.FontSize = TextFontSize;
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { _mark, _caption } };
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => IsChecked = true;
            GestureRecognizers.Add(tap);
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>Colour of the mark.</summary>
        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public double TextFontSize
        {
            get => (double)GetValue(TextFontSizeProperty);
            set => SetValue(TextFontSizeProperty, value);
        }

        void OnIsCheckedChanged()
        {
            _mark.Text = IsChecked ? CheckedMark : UncheckedMark;
            Checked?.Invoke(this, EventArgs.Empty);
        }
    }
}
