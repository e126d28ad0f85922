using Xamarin.Forms;

namespace GarsaTec.TimVe.Cells.SoDoToa
{

    public partial class sodotoa_ngoimem56 : ViewCell
    {
        /// <summary>
        /// Bindable property carrying the parent screen's state; changes invoke
        /// OnParentContextPropertyChanged so the cell can rebind.
        /// </summary>
        public readonly static BindableProperty ParentContextProperty =
        BindableProperty.Create("ParentContext", typeof(object),
        typeof(object), default(object),
        BindingMode.OneWay, null,
            OnParentContextPropertyChanged);
    }
}
