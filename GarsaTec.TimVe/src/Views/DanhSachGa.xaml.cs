using System;
using GarsaTec.TimVe.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.TimVe.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DanhSachGa : ContentPage
    {
        public DanhSachGa()
        {
            InitializeComponent();
            // The view model names the field to type in next; the focus waits for the field to be
            // shown, because the view model raises its visibility after the message.
            MessagingCenter.Subscribe<DanhSachGaPageViewModel, string>(this, "gadi", (sender, arg) =>
            {
                if (sender == BindingContext)
                {
                    Device.BeginInvokeOnMainThread(() => txtGaDi.Focus());
                }
            });
            MessagingCenter.Subscribe<DanhSachGaPageViewModel, string>(this, "gaden", (sender, arg) =>
            {
                if (sender == BindingContext)
                {
                    Device.BeginInvokeOnMainThread(() => txtGaDen.Focus());
                }
            });
        }

        private DanhSachGaPageViewModel ViewModel => BindingContext as DanhSachGaPageViewModel;

        private void txtGaDi_Focused(object sender, FocusEventArgs e)
        {
            ViewModel?.ActiveGaDiCommand.Execute();
        }

        private void txtGaDen_Focused(object sender, FocusEventArgs e)
        {
            ViewModel?.ActiveGaDenCommand.Execute();
        }

        /// <summary>
        /// The TwoWay binding has already written the text to the view model when this runs.
        /// </summary>
        private void txtGaDi_TextChanged(object sender, TextChangedEventArgs e)
        {
            ViewModel?.TextChangedGaDiCommand.Execute();
        }

        private void txtGaDen_TextChanged(object sender, TextChangedEventArgs e)
        {
            ViewModel?.TextChangedGaDenCommand.Execute();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<DanhSachGaPageViewModel, string>(this, "gadi");
            MessagingCenter.Unsubscribe<DanhSachGaPageViewModel, string>(this, "gaden");
        }
    }
}
