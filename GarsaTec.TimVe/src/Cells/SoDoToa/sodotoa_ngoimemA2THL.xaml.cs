using GarsaTec.TimVe.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace GarsaTec.TimVe.Cells.SoDoToa
{
	public partial class sodotoa_ngoimemA2THL : ViewCell
	{
        /// <summary>
        /// Bindable so XAML can pass the train-detail page's context; changes run
        /// OnParentContextPropertyChanged.
        /// </summary>
        public static readonly BindableProperty ParentContextProperty = BindableProperty.Create(nameof(ParentContext), typeof(object), typeof(object), propertyChanged: OnParentContextPropertyChanged);

        public sodotoa_ngoimemA2THL()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The detail page's view model, which every seat of the map binds to through x:Reference
        /// cov; the template selector binds it.
        /// </summary>
        public ChiTietTauPageViewModel ParentContext
        {
            get { return (ChiTietTauPageViewModel)GetValue(ParentContextProperty); }
            set { SetValue(ParentContextProperty, value); }
        }

        private static void OnParentContextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue != oldValue && newValue != null)
            {
                (bindable as sodotoa_ngoimemA2THL).ParentContext = (ChiTietTauPageViewModel)newValue;
            }
        }
	}
}
