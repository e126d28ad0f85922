using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.TimVe.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage
    {
        public HomePage()
        {
            // Builds the controls declared in the page's XAML, so rdbKhuHoi and rdbMotChieu exist
            // before either handler can run.
            InitializeComponent();
        }
        #region Radio buttons
        void rdbKhuHoi_Checked(System.Object sender, System.EventArgs e)
        {
            // Keeps the two buttons opposite; the other handler writes back the same value, so the
            // pair settles.
            rdbMotChieu.IsChecked = !rdbKhuHoi.IsChecked;
        }

        void rdbMotChieu_Checked(System.Object sender, System.EventArgs e)
        {
            rdbKhuHoi.IsChecked = !rdbMotChieu.IsChecked;
        }
        #endregion
    }
}
