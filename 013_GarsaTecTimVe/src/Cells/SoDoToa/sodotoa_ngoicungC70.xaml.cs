using GarsaTec.TimVe.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.TimVe.Cells.SoDoToa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class sodotoa_ngoicungC70 : ViewCell
    {
        /// <summary>
        /// Holds the page's view model so the cell, whose own context is the list item, can reach
        /// it; changes run OnParentContextPropertyChanged.
        /// </summary>
        public static readonly BindableProperty ParentContextProperty = BindableProperty.Create(
            propertyName: "ParentContext", returnType: typeof(object), declaringType: typeof(object),
            defaultValue: null, defaultBindingMode: BindingMode.OneWay, propertyChanged: OnParentContextPropertyChanged);
    }
}
