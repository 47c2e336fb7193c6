/*
 * Lets the user change the cached account's full name and email and send them to the server. The
 * constructor copies both values from the AccountService singleton's Account, and the bound
 * properties raise change notices as the user edits them. ExecutableSaveDetailsUserCommand runs
 * the whole save: an IsBusy guard, IsValid, a connectivity check, then UpdateAccount with a new
 * Account, with loading, success or error dialogs along the way. It returns true only when the
 * server reports success; every other path, a caught exception included, ends in false with IsBusy
 * cleared.
 */
using System;
using System.Threading.Tasks;
using ElmeVik.ApiService;
using Xamarin;

namespace VELNENIX
{
    /// <summary>
    /// Edits the signed-in account's full name and email.
    /// </summary>
    public class EditDetailsViewModel : BaseViewModel
    {
        String fullName;
        public String FullName
        {
            get { return fullName; }
            set { fullName = value; OnPropertyChanged("FullName"); }
        }

        String email;
        public String Email
        {
            get { return email; }
            set { email = value; OnPropertyChanged("Email"); }
        }

        AccountService accService = AccountService.Instance;

        public EditDetailsViewModel()
        {
            // The constructor reads accService.Account, so an account must already be cached; a
            // null Account throws a NullReferenceException here.
            FullName = accService.Account.FullName;
            Email = accService.Account.Email;
        }

        /// <summary>
        /// Returns an empty string when every check passes, otherwise the message for the first
        /// check that fails.
        /// </summary>
        private string IsValid()
        {
            // For example, FullName "Ann" passes this check, but the length check below rejects it
            // with InvalidFullName even if the email is also blank; "Anna" (4 characters) goes on
            // to the email checks.
            if (string.IsNullOrEmpty(FullName))
                return Strings.BlankFullName;

            // The server accepts 4 to 64 characters.
            if (FullName.Length < 4 || FullName.Length > 64)
                return Strings.InvalidFullName;

            if (string.IsNullOrEmpty(Email))
                return Strings.BlankEmail;

            if (!IsValidEmail(Email))
                return Strings.InvalidEmail;

            return string.Empty;
        }

        public async Task<bool> ExecutableSaveDetailsUserCommand()
        {
            // A call made while another save is running returns false at once and leaves IsBusy as
            // the running call set it.
            if (IsBusy)
                return false;

            IsBusy = true;

            try
            {
                string valid = IsValid();

                if (valid == string.Empty)
                {
                    DialogService.ShowLoading(Strings.UpdatingUserDetails);

                    if (await ConnectivityService.IsConnected())
                    {
                        // The password is kept, because a successful update replaces the cached
                        // account with this one.
                        var account = new Account();
                        account.FullName = FullName;
                        account.Email = Email;
                        account.Password = accService.Account.Password;

                        UpdateAccountResponse response = await accService.UpdateAccount(account, false);

                        DialogService.HideLoading();

                        // A null response and an unsuccessful one are told apart: the server's own
                        // Message is shown when a response came back, otherwise the generic
                        // ErrorOccurred text.
                        if (response != null && response.Successful)
                        {
                            DialogService.ShowSuccess(Strings.UserDetailsUpdated);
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
            catch (Exception ex)
            {
                // Exceptions are reported to Insights and swallowed, so the caller gets false
                // rather than an exception.
                Insights.Report(ex);
            }
            finally
            {
                // This runs on every exit, the early return of true included, so a later save can
                // start.
                IsBusy = false;
            }
            return false;
        }
    }
}
