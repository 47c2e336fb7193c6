/*
 * Holds a bindable list of journey summaries for the order history, seeded from the OrderService
 * singleton's cache and refreshed through FetchOrdersCommand. A refresh checks connectivity and
 * asks the service to reload the history. It then copies the service's list into the property,
 * shows an error dialog on failure and reports exceptions to Insights. The inherited IsBusy flag
 * drops overlapping refreshes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElmeVik.ApiService;
using Xamarin.Forms;
using Xamarin;

namespace VELNENIX
{
    public class OrderHistoryViewModel : BaseViewModel
    {
        ICollection<JourneySummary> orderHistory;
        Command fetchOrdersCommand;

        private OrderService orderService = OrderService.Instance;

        public OrderHistoryViewModel()
        {
            // Writes the field directly, so no change notification is raised during construction.
            // The list may be null until a fetch succeeds.
            this.orderHistory = orderService.OrderHistory;
        }

        public ICollection<JourneySummary> OrderHistory
        {
            get { return orderHistory; }
            set
            {
                orderHistory = value;
                OnPropertyChanged("OrderHistory");
            }
        }

        public Command FetchOrdersCommand
        {
            get
            {
                return fetchOrdersCommand ??
                    (fetchOrdersCommand = new Command(async () => await ExecuteFetchOrdersCommand()));
            }
        }

        public async Task ExecuteFetchOrdersCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                bool conn = await ConnectivityService.IsConnected();

                if (conn)
                {
                    var success = await FetchOrders();

                    // GetOrderHistory only reports success; the new list is read back from the
                    // service's OrderHistory.
                    if (success)
                        this.OrderHistory = orderService.OrderHistory;
                    else
                        DialogService.ShowError(Strings.ErrorOccurred);
                }
                else
                    DialogService.ShowError(Strings.NoInternetConnection);
            }
            catch (Exception ex)
            {
                Insights.Report(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task<bool> FetchOrders()
        {
            return await orderService.GetOrderHistory();
        }
    }
}
