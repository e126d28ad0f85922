/*
 * A list cell that loads its compiled XAML layout and carries one bindable value, ParentContext,
 * through which the detail page's view model reaches the cell's bindings.
 */
using GarsaTec.TimVe.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.TimVe.Cells.SoDoToa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class sodotoa_ngoicungC70 : ViewCell
    {
        /// <summary>
        /// Typed as object with a null default and one-way binding, so the cell starts with no
        /// context until a binding supplies one.
        /// </summary>
        public static readonly BindableProperty ParentContextProperty = BindableProperty.Create(
            propertyName: "ParentContext", returnType: typeof(object), declaringType: typeof(object),
            defaultValue: null, defaultBindingMode: BindingMode.OneWay, propertyChanged: OnParentContextPropertyChanged);

        public sodotoa_ngoicungC70()
        {
            // Builds the XAML tree, so named elements are available to the cell afterwards.
            InitializeComponent();
        }

        /// <summary>
        /// The detail page's view model, which every seat of the map binds to through x:Reference
        /// cov; the template selector binds it.
        /// </summary>
        public ChiTietTauPageViewModel ParentContext
        {
            // A null stored value casts to null, while a non-null value of any other type throws
            // InvalidCastException.
            get { return (ChiTietTauPageViewModel)GetValue(ParentContextProperty); }
            set { SetValue(ParentContextProperty, value); }
        }

        private static void OnParentContextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The comparison is by reference; null values are skipped, and the write-back stores
            // the value that is already held.
            if (newValue != oldValue && newValue != null)
            {
                (bindable as sodotoa_ngoicungC70).ParentContext = (ChiTietTauPageViewModel)newValue;
            }
        }
    }
}
