/*
 * A Xamarin.Forms list cell that lets its XAML bind to a page view model through the bindable
 * ParentContext property, alongside the cell's own item context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using GarsaTec.Common.Helpers;
using GarsaTec.TimVe.ViewModels;

namespace GarsaTec.TimVe.Cells.SoDoToa
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class sodotoa_GP : ViewCell
	{
		public sodotoa_GP()
		{
			InitializeComponent();
		}

        /// <summary>
        /// The property is registered as plain object, so any value can be stored, and the getter
        /// below casts it to ChiTietTauPageViewModel on every read.
        /// </summary>
        public static readonly BindableProperty ParentContextProperty =
            BindableProperty.Create(
                propertyName: "ParentContext",
                returnType: typeof(object),
                declaringType: typeof(object),
                defaultValue: default(object),
                propertyChanged: OnParentContextPropertyChanged
            );

        public ChiTietTauPageViewModel ParentContext
        {
            get { return (ChiTietTauPageViewModel)GetValue(ParentContextProperty); }
            set { SetValue(ParentContextProperty, value); }
        }

        /// <summary>
        /// Only a non-null value that differs from the old one is written back through the typed
        /// setter; clearing to null leaves nothing to do here.
        /// </summary>
        private static void OnParentContextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue != oldValue && newValue != null)
            {
                (bindable as sodotoa_GP).ParentContext = (ChiTietTauPageViewModel)newValue;
            }
        }
	}
}
