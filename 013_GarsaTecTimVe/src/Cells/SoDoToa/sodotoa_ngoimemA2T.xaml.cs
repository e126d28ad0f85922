using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.TimVe.Cells.SoDoToa
{
    public partial class sodotoa_ngoimemA2T : ViewCell
    {
        /// <summary>
        /// Bindable so the page can hand its context to each cell; changes run
        /// OnParentContextPropertyChanged.
        /// </summary>
        public static readonly BindableProperty ParentContextProperty = BindableProperty.Create(nameof(ParentContext), typeof(object), typeof(object), null, BindingMode.OneWay, null, OnParentContextPropertyChanged);

    }
}
