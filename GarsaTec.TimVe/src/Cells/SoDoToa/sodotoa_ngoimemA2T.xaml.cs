/*
 * A Xamarin.Forms list cell for one seat-map entry whose bindable ParentContext holds the detail
 * page's view model; a change callback writes each new non-null value back into the property.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.TimVe.Cells.SoDoToa
{
    public partial class sodotoa_ngoimemA2T : ViewCell
    {
        /// <summary>
        /// Defaults to null, flows one way from source to cell, and runs
        /// OnParentContextPropertyChanged after each change.
        /// </summary>
        public static readonly BindableProperty ParentContextProperty = BindableProperty.Create(nameof(ParentContext), typeof(object), typeof(object), null, BindingMode.OneWay, null, OnParentContextPropertyChanged);

        public sodotoa_ngoimemA2T()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The detail page's view model, which every seat of the map binds to through x:Reference
        /// cov; the template selector binds it.
        /// </summary>
        public GarsaTec.TimVe.ViewModels.ChiTietTauPageViewModel ParentContext
        {
            // The cast expects the stored value to be a ChiTietTauPageViewModel or null.
            get { return (GarsaTec.TimVe.ViewModels.ChiTietTauPageViewModel)GetValue(ParentContextProperty); }
            set { SetValue(ParentContextProperty, value); }
        }

        private static void OnParentContextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A null value skips the write-back; otherwise it stores the value already held.
            if (newValue != oldValue && newValue != null)
            {
                (bindable as sodotoa_ngoimemA2T).ParentContext = (GarsaTec.TimVe.ViewModels.ChiTietTauPageViewModel)newValue;
            }
        }
    }
}
