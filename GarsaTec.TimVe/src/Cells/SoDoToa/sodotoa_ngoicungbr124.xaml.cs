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

    public sodotoa_ngoicungbr124()
    {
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
        if (newValue != oldValue && newValue != null)
        {
            (bindable as sodotoa_ngoicungbr124).ParentContext = (GarsaTec.TimVe.ViewModels.ChiTietTauPageViewModel)newValue;
        }
    }
  }
}
