using Xamarin.Forms;

namespace GarsaTec.TimVe.Cells.SoDoToa
{
    public partial class sodotoa_namkhoang4_An22LG : ViewCell
    {
        /// <summary>
        /// Two-way binding lets the cell hand seat taps back to the page's view model.
        /// </summary>
        public static readonly BindableProperty ParentContextProperty =
                BindableProperty.Create(
                nameof(ParentContext), typeof(object), typeof(object), null, BindingMode.TwoWay,
                propertyChanged: OnParentContextPropertyChanged);
    }
}
