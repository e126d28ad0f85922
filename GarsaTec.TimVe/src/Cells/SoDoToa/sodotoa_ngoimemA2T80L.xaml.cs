/*
 * A seat-map list cell that loads its XAML layout and exposes a bindable ParentContext carrying
 * the detail page's view model into the cell, with a change callback that pushes each new non-null
 * value back through the typed property.
 */
using GarsaTec.TimVe.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.TimVe.Cells.SoDoToa
{
    public partial class sodotoa_ngoimemA2T80L : ViewCell
    {
        /// <summary>
        /// The value is stored as object and binds two-way by default; the default is null, so
        /// ParentContext reads null until a binding supplies a value.
        /// </summary>
        public static readonly BindableProperty ParentContextProperty =
            BindableProperty.Create(propertyName: nameof(ParentContext),
                                    returnType: typeof(object),
                                    declaringType: typeof(object),
                                    defaultValue: null,
                                    defaultBindingMode: BindingMode.TwoWay,
                                    propertyChanged: OnParentContextPropertyChanged);

        public sodotoa_ngoimemA2T80L()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The detail page's view model, which every seat of the map binds to through x:Reference
        /// cov; the template selector binds it.
        /// </summary>
        public ChiTietTauPageViewModel ParentContext
        {
            // A stored value that is not a ChiTietTauPageViewModel throws InvalidCastException
            // here.
            get { return (ChiTietTauPageViewModel)GetValue(ParentContextProperty); }
            set { SetValue(ParentContextProperty, value); }
        }

        private static void OnParentContextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Null and unchanged values are skipped; any other value is cast and set again, which
            // does not re-trigger this callback because it equals the stored value.
            if (newValue != oldValue && newValue != null)
            {
                (bindable as sodotoa_ngoimemA2T80L).ParentContext = (ChiTietTauPageViewModel)newValue;
            }
        }
    }
}
