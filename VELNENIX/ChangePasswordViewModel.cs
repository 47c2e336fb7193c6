/*
 * Checks a new password against its confirmation, then sends it to the account service as an
 * account update that carries the signed-in user's current name and email. The bound
 * SavePasswordUserCommand runs ExecutableSavePasswordUserCommand. That method validates with
 * IsValid, checks connectivity, calls ChangePassword and turns the reply into a success or error
 * dialog. IsBusy, from BaseViewModel, stops a second save from starting while one is running.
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
  public class ChangePasswordViewModel : BaseViewModel
  {
    private AccountService accService = AccountService.Instance;

    private string newPassword;
    private string confirmPassword;

    public string NewPassword { get { return newPassword; } set { newPassword = value; OnPropertyChanged("NewPassword"); } }
    public string ConfirmPassword { get { return confirmPassword; } set { confirmPassword = value; OnPropertyChanged("ConfirmPassword"); } }

    private Command savePasswordUserCommand;

    /// <summary>
    /// Built on first read and reused after that, so every binding gets the same Command; its
    /// action discards the bool the save returns.
    /// </summary>
    public Command SavePasswordUserCommand
    {
      get
      {
        return savePasswordUserCommand ??
        (savePasswordUserCommand = new Command(async () =>
        {
          await ExecutableSavePasswordUserCommand();
        }));
      }
    }

    /// <summary>
    /// Returns the first failing rule's message, or an empty string when all pass. Lengths 5 to 63
    /// pass: "abcd" (4) gives InvalidPassword, while "abcde" (5) goes on to the confirmation check.
    /// </summary>
    private string IsValid()
    {
      if (string.IsNullOrEmpty(NewPassword))
        return Strings.BlankPassword;
      else if (NewPassword.Length <= 4 || NewPassword.Length >= 64)
        return Strings.InvalidPassword;
      else if (NewPassword != ConfirmPassword)
        return Strings.InvalidConfirmPassword;

      return string.Empty;
    }

    /// <summary>
    /// True only when the service reports success. A save already running, a validation message, no
    /// connection, or a null or unsuccessful reply all end in false.
    /// </summary>
    public async Task<bool> ExecutableSavePasswordUserCommand()
    {
      if (IsBusy)
        return false;

      IsBusy = true;

      try
      {
        string valid = IsValid();
        if (valid == "")
        {
          DialogService.ShowLoading(Strings.UpdatingUserDetails);

          if (await ConnectivityService.IsConnected())
          {
            UpdateAccountResponse response = await ChangePassword();
            // The loading dialog is hidden before the reply is examined, so the success or error
            // dialog below shows without it.
            DialogService.HideLoading();
            if (response != null && response.Successful)
            {
              DialogService.ShowSuccess(Strings.PasswordUpdated);

              return true;
            }
            else if (response != null)
            {
              DialogService.ShowError(response.Message);
            }
            else
            {
              DialogService.ShowError(Strings.ErrorOccurred);
            }
          }
          else
          {
            DialogService.HideLoading();
            DialogService.ShowError(Strings.NoInternetConnection);
          }
        }
        else
        {
          DialogService.ShowError(valid);
        }
      }
      catch (Exception exc)
      {
        // Exceptions are reported and shown as an error, and the caller sees false.
        Insights.Report(exc);
        DialogService.HideLoading();
        DialogService.ShowError(Strings.ErrorOccurred);
      }
      finally
      {
        IsBusy = false;
      }
      return false;
    }

    private async Task<UpdateAccountResponse> ChangePassword()
    {
      // The current name and email go with the new password, so only the password counts as changed.
      var account = new Account();
      account.FullName = accService.Account.FullName;
      account.Email = accService.Account.Email;
      account.Password = NewPassword;
      return await accService.UpdateAccount(account, true);
    }

  }
}
