/*
 * Signs the user out through the account service and, on success, replaces the app's main page
 * with a fresh navigation stack rooted at LandingPage. LogOutCommand runs ExecutableLogOutCommand,
 * which IsBusy keeps to one run at a time. Every failure path hides the loading dialog before
 * showing an error.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ElmeVik.ApiService;
using XLabs.Ioc;
using Xamarin.Forms;
using Xamarin;
using Plugin.Connectivity.Abstractions;
using Plugin.Connectivity;

namespace VELNENIX
{
  internal class CogActionViewModel : BaseViewModel
  {
    private AccountService accService = AccountService.Instance;

    #region Command

    private Command logOutCommand;

    public Command LogOutCommand
    {
      get
      {
        return logOutCommand ?? (logOutCommand = new Command(async () =>
        {
          await ExecutableLogOutCommand();
        }));
      }
    }

    public async Task ExecutableLogOutCommand()
    {
      if (IsBusy)
        return;
      IsBusy = true;
      try
      {
        DialogService.ShowLoading(Strings.LoggingOut);
        if (await ConnectivityService.IsConnected())
        {
          bool response = await LogOut(); DialogService.HideLoading();
          if (response)
          {
            System.GC.Collect(0);

            // Setting MainPage drops the signed-in page stack, so those pages are no longer
            // reachable by navigation; the new root gets the standard navigation style.
            NavigationPage navPage = new NavigationPage(new LandingPage());
            navPage.Style = Styles.StandardNavPageStyle;
            Application.Current.MainPage = navPage;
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
        Insights.Report(exc);
        DialogService.HideLoading();
        DialogService.ShowError(Strings.ErrorOccurred);
      }
      finally
      {
        IsBusy = false;
      }
    }

    #endregion

    private async Task<bool> LogOut()
    {
      return await accService.LogOut();
    }
  }
}
