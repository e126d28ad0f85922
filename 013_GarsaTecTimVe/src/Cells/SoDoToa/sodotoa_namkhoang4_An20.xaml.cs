namespace GarsaTec.TimVe.Cells.SoDoToa
{
    public partial class sodotoa_namkhoang4_An20
    {
        /// <summary>
        /// Bindable so the row can bind to the page's view model; any change to it runs
        /// OnParentContextPropertyChanged.
        /// </summary>
        public static readonly Xamarin.Forms.BindableProperty ParentContextProperty =
            Xamarin.Forms.BindableProperty.Create(propertyName: "ParentContext",
                returnType: typeof(object),
                declaringType: typeof(object),
                defaultValue: default(object),
                propertyChanged: OnParentContextPropertyChanged);
    }
}
