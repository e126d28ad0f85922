/*
 * Two-way link between the bindable properties and the native Entry: changing KeyboardAction or
 * KeyboardType runs a static callback that rewrites the inherited ReturnType or Keyboard, while
 * the border, padding and icon values are only stored for the platform renderer to read. The
 * constructor registers the entry with FocusControl and hooks Completed, so the return key goes
 * through OnCompleted. For Next, OnCompleted asks FindNextInput, which climbs to the enclosing
 * Page and walks its logical tree with CollectInputs to find the following input field.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Infra.Common.Form.Controls
{
    /// <summary>
    /// Entry with a rounded border, inner padding and an optional icon on the left (drawn by the
    /// platform renderer). KeyboardType picks the soft keyboard; KeyboardAction sets the return key:
    /// Next moves the focus to the following input field of the page, Done closes the keyboard.
    /// </summary>
    public class RoundBorderEntry : Entry
    {
        /// <summary>
        /// Appearance values from here to PadingBottom are only stored in this class; they default
        /// to 0 or Color.Default and take effect through the renderer.
        /// </summary>
        public static readonly BindableProperty ConerRadiusProperty =
            BindableProperty.Create(nameof(ConerRadius), typeof(double), typeof(RoundBorderEntry), 0d);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(RoundBorderEntry), Color.Default);

        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(RoundBorderEntry), 0d);

        public static readonly BindableProperty PadingLeftProperty =
            BindableProperty.Create(nameof(PadingLeft), typeof(double), typeof(RoundBorderEntry), 0d);

        public static readonly BindableProperty PadingTopProperty =
            BindableProperty.Create(nameof(PadingTop), typeof(double), typeof(RoundBorderEntry), 0d);

        public static readonly BindableProperty PadingRightProperty =
            BindableProperty.Create(nameof(PadingRight), typeof(double), typeof(RoundBorderEntry), 0d);

        public static readonly BindableProperty PadingBottomProperty =
            BindableProperty.Create(nameof(PadingBottom), typeof(double), typeof(RoundBorderEntry), 0d);

        public static readonly BindableProperty KeepKeyboardShowProperty =
            BindableProperty.Create(nameof(KeepKeyboardShow), typeof(bool), typeof(RoundBorderEntry), false);

        /// <summary>
        /// The callback runs only when the value changes, so the default Done never reaches it; the
        /// constructor sets ReturnType.Done to match.
        /// </summary>
        public static readonly BindableProperty KeyboardActionProperty =
            BindableProperty.Create(nameof(KeyboardAction), typeof(KeyboardActions), typeof(RoundBorderEntry),
                KeyboardActions.Done, propertyChanged: OnKeyboardActionChanged);

        /// <summary>
        /// No constructor counterpart: until KeyboardType is set to something other than Text,
        /// Keyboard keeps the Entry's own default.
        /// </summary>
        public static readonly BindableProperty KeyboardTypeProperty =
            BindableProperty.Create(nameof(KeyboardType), typeof(KeyboardTypes), typeof(RoundBorderEntry),
                KeyboardTypes.Text, propertyChanged: OnKeyboardTypeChanged);

        public static readonly BindableProperty DataValueTypeProperty =
            BindableProperty.Create(nameof(DataValueType), typeof(DataType), typeof(RoundBorderEntry), DataType.None);

        public static readonly BindableProperty LeftIconProperty =
            BindableProperty.Create(nameof(LeftIcon), typeof(string), typeof(RoundBorderEntry), null);

        /// <summary>
        /// Icon size and spacing for LeftIcon, stored for the renderer; 0 is the default for all
        /// three.
        /// </summary>
        public static readonly BindableProperty LeftIconWidthProperty =
            BindableProperty.Create(nameof(LeftIconWidth), typeof(double), typeof(RoundBorderEntry), 0d);

        public static readonly BindableProperty LeftIconHeightProperty =
            BindableProperty.Create(nameof(LeftIconHeight), typeof(double), typeof(RoundBorderEntry), 0d);

        public static readonly BindableProperty LeftIconPadingProperty =
            BindableProperty.Create(nameof(LeftIconPading), typeof(double), typeof(RoundBorderEntry), 0d);

        public RoundBorderEntry()
        {
            // Keeps the native return key in step with the Done default of KeyboardAction, which
            // never triggers OnKeyboardActionChanged on its own.
            ReturnType = ReturnType.Done;
            // Lets FocusControl record this entry while it has the focus and forget it on
            // Unfocused.
            FocusControl.Track(this);
            // Completed fires when the return key is pressed, so every return press goes through
            // OnCompleted.
            Completed += OnCompleted;
        }

        public double ConerRadius
        {
            get { return (double) GetValue(ConerRadiusProperty); }
            set { SetValue(ConerRadiusProperty, value); }
        }

        public Color BorderColor
        {
            get { return (Color) GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public double BorderWidth
        {
            get { return (double) GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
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
        /// While this entry has the focus, touches elsewhere leave the keyboard open.
        /// </summary>
        public bool KeepKeyboardShow
        {
            get { return (bool) GetValue(KeepKeyboardShowProperty); }
            set { SetValue(KeepKeyboardShowProperty, value); }
        }

        public KeyboardActions KeyboardAction
        {
            get { return (KeyboardActions) GetValue(KeyboardActionProperty); }
            set { SetValue(KeyboardActionProperty, value); }
        }

        public KeyboardTypes KeyboardType
        {
            get { return (KeyboardTypes) GetValue(KeyboardTypeProperty); }
            set { SetValue(KeyboardTypeProperty, value); }
        }

        public DataType DataValueType
        {
            get { return (DataType) GetValue(DataValueTypeProperty); }
            set { SetValue(DataValueTypeProperty, value); }
        }

        /// <summary>
        /// Image name of the icon shown inside the border on the left, e.g. "ic_user".
        /// </summary>
        public string LeftIcon
        {
            get { return (string) GetValue(LeftIconProperty); }
            set { SetValue(LeftIconProperty, value); }
        }

        public double LeftIconWidth
        {
            get { return (double) GetValue(LeftIconWidthProperty); }
            set { SetValue(LeftIconWidthProperty, value); }
        }

        public double LeftIconHeight
        {
            get { return (double) GetValue(LeftIconHeightProperty); }
            set { SetValue(LeftIconHeightProperty, value); }
        }

        public double LeftIconPading
        {
            get { return (double) GetValue(LeftIconPadingProperty); }
            set { SetValue(LeftIconPadingProperty, value); }
        }

        /// <summary>
        /// Maps Next to ReturnType.Next and every other value to ReturnType.Done, so the key label
        /// matches what OnCompleted will do.
        /// </summary>
        private static void OnKeyboardActionChanged(BindableObject bindable, object oldVal, object newVal)
        {
            ((RoundBorderEntry) bindable).ReturnType =
                (KeyboardActions) newVal == KeyboardActions.Next ? ReturnType.Next : ReturnType.Done;
        }

        /// <summary>
        /// Numeric and Number both map to the digit keyboard; Text and any unlisted value fall back
        /// to Keyboard.Text.
        /// </summary>
        private static void OnKeyboardTypeChanged(BindableObject bindable, object oldVal, object newVal)
        {
            var entry = (RoundBorderEntry) bindable;
            switch ((KeyboardTypes) newVal)
            {
                case KeyboardTypes.Email:
                    entry.Keyboard = Keyboard.Email;
                    break;
                case KeyboardTypes.Numeric:
                case KeyboardTypes.Number:
                    entry.Keyboard = Keyboard.Numeric;
                    break;
                default:
                    entry.Keyboard = Keyboard.Text;
                    break;
            }
        }

        /// <summary>
        /// Return key: Next focuses the next visible, enabled Entry or Editor after this one on the
        /// page (or closes the keyboard when this is the last); Done closes the keyboard.
        /// </summary>
        private void OnCompleted(object sender, System.EventArgs e)
        {
            // With Done, or with Next but no later input, control falls through to Unfocus and the
            // keyboard closes.
            if (KeyboardAction == KeyboardActions.Next)
            {
                var next = FindNextInput();
                if (next != null)
                {
                    // Returning here keeps the Unfocus below from running after the focus has
                    // already moved.
                    next.Focus();
                    return;
                }
            }
            Unfocus();
        }

        /// <summary>
        /// Returns null when this entry is the last usable input, which makes OnCompleted close the
        /// keyboard instead.
        /// </summary>
        private VisualElement FindNextInput()
        {
            Element root = this;
            // Stops at the first Page ancestor, or at the topmost element when the entry is not on
            // a page, so the search covers one page only.
            while (root.Parent != null && !(root is Page))
            {
                root = root.Parent;
            }
            var inputs = new List<VisualElement>();
            // The list is in depth-first order, parent before children and children in
            // LogicalChildren order, which follows the layout's declaration order.
            CollectInputs(root, inputs);
            // Drops everything up to and including this entry, then takes the first visible,
            // enabled one; for [A, this, B hidden, C] the result is C. If this entry is not in the
            // list, the sequence is empty and the result is null.
            return inputs.SkipWhile(x => !ReferenceEquals(x, this)).Skip(1)
                .FirstOrDefault(x => x.IsVisible && x.IsEnabled);
        }

        private static void CollectInputs(Element element, List<VisualElement> inputs)
        {
            // Subclasses count too, so RoundBorderEntry and RoundBorderEditor instances are
            // collected along with plain Entry and Editor.
            if (element is Entry || element is Editor)
            {
                inputs.Add((VisualElement) element);
            }
            // Inputs nested inside an Entry or Editor are still visited, because the recursion
            // continues after a match.
            foreach (var child in ((IElementController) element).LogicalChildren)
            {
                CollectInputs(child, inputs);
            }
        }
    }
}
