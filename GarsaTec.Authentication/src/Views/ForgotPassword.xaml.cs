/*
 * Code-behind for a Xamarin.Forms page: it loads the compiled XAML, sets the cov element's
 * background to white except on iOS, and clears list selection so that rows are never left
 * highlighted.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.Authentication.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPassword : ContentPage
    {
        public ForgotPassword()
        {
            InitializeComponent();
            if(Device.RuntimePlatform == Device.iOS)
            {
            }
            else
            {
                cov.BackgroundColor = Color.White;
            }
        }

        /// <summary>
        /// Both handlers clear the selection and set SelectionMode to None, so after the first tap
        /// or selection the list accepts no further selection.
        /// </summary>
        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }

        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            (sender as ListView).SelectionMode = ListViewSelectionMode.None;
        }
    }
}
