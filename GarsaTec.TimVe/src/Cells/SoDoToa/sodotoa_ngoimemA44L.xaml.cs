/*
 * A list cell whose layout is loaded from its XAML and which carries a bindable ParentContext,
 * stored as object with two-way binding by default and read back as a ChiTietTauPageViewModel.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using GarsaTec.Common;

namespace GarsaTec.TimVe.Cells.SoDoToa
{
    public partial class sodotoa_ngoimemA44L : ViewCell
    {
        /// <summary>
        /// Registered with return type object, so a bound value of any type is accepted; one of
        /// another type makes the ParentContext getter throw InvalidCastException on its cast.
        /// </summary>
        public static readonly BindableProperty ParentContextProperty =
          BindableProperty.Create(propertyName: "ParentContext",
                                  returnType: typeof(object),
                                  declaringType: typeof(object),
                                  defaultValue: default(object),
                                  defaultBindingMode: BindingMode.TwoWay,
                                  validateValue: null,
                                  propertyChanged: OnParentContextPropertyChanged,
                                  propertyChanging: null,
                                  coerceValue: null,
                                  defaultValueCreator: null);

        public sodotoa_ngoimemA44L()
        {
            // Builds the XAML-declared children; they exist only after this call.
            InitializeComponent();
        }

        /// <summary>
        /// The detail page's view model, which every seat of the map binds to through x:Reference
        /// cov; the template selector binds it.
        /// </summary>
        public GarsaTec.TimVe.ViewModels.ChiTietTauPageViewModel ParentContext
        {
            get { return (GarsaTec.TimVe.ViewModels.ChiTietTauPageViewModel)GetValue(ParentContextProperty); }
            set { SetValue(ParentContextProperty, value); }
        }

        private static void OnParentContextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Null and unchanged values are ignored; any other value is written back through the
            // typed setter.
            if (newValue != oldValue && newValue != null)
            {
                (bindable as sodotoa_ngoimemA44L).ParentContext = (GarsaTec.TimVe.ViewModels.ChiTietTauPageViewModel)newValue;
            }
        }
    }
}
