using System;
using GarsaTec.MyTicket.Extensions;
using GarsaTec.MyTicket.ViewModels;
using GarsaTec.MyTicket.Views.Popups;
using Infra.Common.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.MyTicket.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyTicketPage : ChildContentPage
    {
        public MyTicketPage()
        {
            InitializeComponent();

            BindingContextChanged += MyTicketPage_BindingContextChanged;
        }

        /// <summary>
        /// Exceptions escaping an async void handler cannot be caught by the caller, so every
        /// failure is caught here and shown in an alert.
        /// </summary>
        private async void OnTicketTapped(object sender, EventArgs e)
        {
            try
            {
                var grid = sender as Grid;
                // Only a TicketOrderGroup binding context yields an order code; any other sender
                // or context gives an empty string.
                var testOrderCode = grid?.BindingContext is TicketOrderGroup testTicketOrderGroup
                ? testTicketOrderGroup.OrderCode
                : string.Empty;
                // A null or empty code adds no line, so the alert reads just "Ticket tapped!";
                // otherwise, for code "A1", it adds a line "OrderCode: A1".
                testOrderCode = string.IsNullOrEmpty(testOrderCode) ? testOrderCode : $"\nOrderCode: {testOrderCode}";
                await DisplayAlert("Testing", $"Ticket tapped!{testOrderCode}", "OK");
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error [OnTicketTapped]", ex.ToAllMessage(), "OK");
            }
        }

        private void GestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                var grid = sender as Grid;
                // Same lookup as OnTicketTapped, so both tap handlers show the same message.
                var testOrderCode = grid?.BindingContext is TicketOrderGroup testTicketOrderGroup
                ? testTicketOrderGroup.OrderCode
                : string.Empty;
                testOrderCode = string.IsNullOrEmpty(testOrderCode) ? testOrderCode : $"\nOrderCode: {testOrderCode}";
                DisplayAlert("Testing", $"Ticket tapped!{testOrderCode}", "OK");
            }
            catch (Exception ex)
            {
                DisplayAlert("Error [GestureRecognizer_Tapped]", ex.ToAllMessage(), "OK");
            }
        }
    }
}
