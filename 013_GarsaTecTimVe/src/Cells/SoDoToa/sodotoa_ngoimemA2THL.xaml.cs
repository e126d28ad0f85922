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
	}
}
