/*
 * Code-behind for a seat-map cell that carries the detail page's view model as a bindable
 * ParentContext property, which the seats in its XAML reach for their bindings.
 */
namespace GarsaTec.TimVe.Cells.SoDoToa
{
    public partial class sodotoa_namkhoang4_An20
    {
        /// <summary>
        /// Registered with object as its type, but the getter casts to the view model, so only that
        /// view model or null may be stored.
        /// </summary>
        public static readonly Xamarin.Forms.BindableProperty ParentContextProperty =
            Xamarin.Forms.BindableProperty.Create(propertyName: "ParentContext",
                returnType: typeof(object),
                declaringType: typeof(object),
                defaultValue: default(object),
                propertyChanged: OnParentContextPropertyChanged);

        public sodotoa_namkhoang4_An20()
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

        private static void OnParentContextPropertyChanged(Xamarin.Forms.BindableObject bindable, object oldValue, object newValue)
        {
            // Null and unchanged values are skipped; writing an equal value back through SetValue
            // raises no second change, so this callback does not recurse.
            if (newValue != oldValue && newValue != null)
            {
                (bindable as sodotoa_namkhoang4_An20).ParentContext = (GarsaTec.TimVe.ViewModels.ChiTietTauPageViewModel)newValue;
            }
        }
    }
}
