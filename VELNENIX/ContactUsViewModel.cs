/*
 * Holds the user's current orders for the contact page and refreshes them from the order service.
 * The list starts as whatever OrderService already holds. ExecuteFetchCurrentOrdersCommand asks
 * the service to fetch again and, when that reports true, reads the service's CurrentOrders back
 * into the bound property.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElmeVik.ApiService;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin;
using Plugin.Connectivity.Abstractions;
using Plugin.Connectivity;

namespace VELNENIX
{
  internal class ContactUsViewModel : BaseViewModel
  {
    private OrderService orderService = OrderService.Instance;

    #region Constructors

    /// <summary>
    /// Assigns the field, not the property, so no PropertyChanged is raised for this first value.
    /// </summary>
    public ContactUsViewModel()
    {
      currentOrders = orderService.CurrentOrders;
    }

    #endregion

    #region Current Orders Property

    private ICollection<JourneyDetail> currentOrders;

    public ICollection<JourneyDetail> CurrentOrders
    {
      get { return currentOrders; }
      set { currentOrders = value; OnPropertyChanged("CurrentOrders"); }
    }

    #endregion
    #region Service Methods

    public async Task ExecuteFetchCurrentOrdersCommand()
    {
      if (IsBusy)
        return;

      IsBusy = true;

      try
      {
        DialogService.ShowLoading(Strings.LoadingOrders);

        if (await ConnectivityService.IsConnected())
        {
          bool response = await FetchCurrentOrders();

          DialogService.HideLoading();

          if (response)
          {
            // Assigning through the property raises PropertyChanged so bound views pick up the
            // refreshed list; on a false result the old list stays.
            CurrentOrders = orderService.CurrentOrders;
          }
          else
            DialogService.ShowError(Strings.ErrorOccurred); 
        }
        else
        {
          DialogService.HideLoading();
          DialogService.ShowError(Strings.NoInternetConnection);
        }

      }
      catch (Exception exc)
      {
        // Errors are reported and shown, not rethrown; IsBusy is still reset by the finally block.
        Insights.Report(exc);
        DialogService.HideLoading();
        DialogService.ShowError(Strings.ErrorOccurred);
      }
      finally
      {
        IsBusy = false;
      }
    }

    private async Task<bool> FetchCurrentOrders()
    {
      return await orderService.GetCurrentOrders();
    }

    #endregion
  }
}
