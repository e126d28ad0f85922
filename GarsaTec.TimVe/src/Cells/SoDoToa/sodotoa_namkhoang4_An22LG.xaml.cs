/*
 * A seat-map cell whose layout comes from its paired XAML and which carries one bindable, two-way
 * ParentContext property holding the detail page's view model.
 */
using Xamarin.Forms;

namespace GarsaTec.TimVe.Cells.SoDoToa
{
    public partial class sodotoa_namkhoang4_An22LG : ViewCell
    {
        /// <summary>
        /// Declared with object as both value and owner type, so no type check happens here; only
        /// the getter and change callback casts enforce it.
        /// </summary>
        public static readonly BindableProperty ParentContextProperty =
                BindableProperty.Create(
                nameof(ParentContext), typeof(object), typeof(object), null, BindingMode.TwoWay,
                propertyChanged: OnParentContextPropertyChanged);

        public sodotoa_namkhoang4_An22LG()
        {
            // Loads the layout from the paired XAML file.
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
            // Null or unchanged values are ignored. Otherwise the value is cast and written back
            // through the typed setter, so a value that is not a ChiTietTauPageViewModel throws
            // InvalidCastException here.
            if (newValue != oldValue && newValue != null)
            {
                (bindable as sodotoa_namkhoang4_An22LG).ParentContext = (GarsaTec.TimVe.ViewModels.ChiTietTauPageViewModel)newValue;
            }
        }
    }
}
