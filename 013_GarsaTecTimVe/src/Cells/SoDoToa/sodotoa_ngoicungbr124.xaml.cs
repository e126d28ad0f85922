using Xamarin.Forms;

namespace GarsaTec.TimVe.Cells.SoDoToa
{
  public partial class sodotoa_ngoicungbr124 : Xamarin.Forms.ViewCell
  {
    /// <summary>
    /// Bindable so the parent page can bind its view model; changes invoke
    /// OnParentContextPropertyChanged.
    /// </summary>
    public static readonly BindableProperty ParentContextProperty =
            BindableProperty.Create("ParentContext", typeof(object), typeof(object), propertyChanged: OnParentContextPropertyChanged);
  }
}
