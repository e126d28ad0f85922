using System.Linq;
using Xamarin.Forms;

namespace GarsaTec.Common.Helpers
{
    /// <summary>
    /// Keeps an entry to digits and "-", as a tax code with a branch number is typed
    /// (0101234567-001). A keystroke that adds anything else is undone.
    /// </summary>
    public class NumericExtendValidationBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        private static void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            if (string.IsNullOrEmpty(args.NewTextValue))
            {
                return;
            }
            bool isValid = args.NewTextValue.All(c => char.IsDigit(c) || c == '-');
            if (!isValid)
            {
                ((Entry)sender).Text = args.OldTextValue;
            }
        }
    }
}
