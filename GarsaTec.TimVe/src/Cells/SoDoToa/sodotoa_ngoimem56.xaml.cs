/*
 * A Xamarin.Forms list cell for the seat-map layout that holds a parent view model in a bindable
 * property, so that elements of its XAML layout can bind to it.
 */
using Xamarin.Forms;

namespace GarsaTec.TimVe.Cells.SoDoToa
{

    public partial class sodotoa_ngoimem56 : ViewCell
    {
        /// <summary>
        /// Typed as object with a null default and one-way binding, so any value can be stored; the
        /// change callback runs on each new value.
        /// </summary>
        public readonly static BindableProperty ParentContextProperty =
        BindableProperty.Create("ParentContext", typeof(object),
        typeof(object), default(object),
        BindingMode.OneWay, null,
            OnParentContextPropertyChanged);

        public sodotoa_ngoimem56()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The detail page's view model, which every seat of the map binds to through x:Reference
        /// cov; the template selector binds it.
        /// </summary>
        public GarsaTec.TimVe.ViewModels.ChiTietTauPageViewModel ParentContext
        {
            // The cast throws if a value other than the detail page view model was bound.
            get { return (GarsaTec.TimVe.ViewModels.ChiTietTauPageViewModel)GetValue(ParentContextProperty); }
            set { SetValue(ParentContextProperty, value); }
        }

        private static void OnParentContextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A null or unchanged value is skipped; otherwise the new value is passed through the
            // typed setter.
            if (newValue != oldValue && newValue != null)
            {
                (bindable as sodotoa_ngoimem56).ParentContext = (GarsaTec.TimVe.ViewModels.ChiTietTauPageViewModel)newValue;
            }
        }
    }
}
