/*
 * A Xamarin.Forms view cell for one seat-map layout that carries the detail page's view model in a
 * bindable ParentContext property, so the XAML loaded by InitializeComponent can bind to it.
 */
using GarsaTec.TimVe.ViewModels;
using Xamarin.Forms;

namespace GarsaTec.TimVe.Cells.SoDoToa
{
    public partial class sodotoa_namkhoang4_An22L : ViewCell
    {
        /// <summary>
        /// Registered with type object and two-way binding by default;
        /// OnParentContextPropertyChanged runs whenever the stored value changes.
        /// </summary>
        public static readonly BindableProperty ParentContextProperty =
            BindableProperty.Create(propertyName: nameof(ParentContext),
                returnType: typeof(object),
                declaringType: typeof(object),
                defaultValue: null,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: OnParentContextPropertyChanged);

        public sodotoa_namkhoang4_An22L()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The detail page's view model, which every seat of the map binds to through x:Reference
        /// cov; the template selector binds it.
        /// </summary>
        public ChiTietTauPageViewModel ParentContext
        {
            // The property is typed object, so storing anything other than a
            // ChiTietTauPageViewModel makes this cast throw InvalidCastException.
            get { return (ChiTietTauPageViewModel)GetValue(ParentContextProperty); }
            set { SetValue(ParentContextProperty, value); }
        }

        private static void OnParentContextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Null and unchanged values are skipped, so clearing the context does nothing here;
            // otherwise the new value is cast and assigned back to the cell.
            if (newValue != oldValue && newValue != null)
            {
                (bindable as sodotoa_namkhoang4_An22L).ParentContext = (ChiTietTauPageViewModel)newValue;
            }
        }
    }
}
