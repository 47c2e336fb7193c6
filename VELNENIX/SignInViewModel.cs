/*
 * Sign-in flow: ExecuteSignInUserCommand guards on IsBusy, runs IsValid and checks connectivity.
 * It then passes a new Account holding only the email and password to AccountService.Login. On
 * success it replaces the UI through App.FetchMainUI with the home page. A false result from Login
 * is always shown as InvalidCredentials, and no server message is passed on.
 */
using System;
using System.Threading.Tasks;
using Xamarin;

namespace VELNENIX
{
    /// <summary>
    /// Checks the sign-in details, signs in and then opens the main UI.
    /// </summary>
    public class SignInViewModel : BaseViewModel
    {
        String email;
        public String Email
        {
            get { return email; }
            set { email = value; OnPropertyChanged("Email"); }
        }

        String password;
        public String Password
        {
            get { return password; }
            set { password = value; OnPropertyChanged("Password"); }
        }

        /// <summary>
        /// Returns an empty string when every check passes, otherwise the message for the first
        /// check that fails.
        /// </summary>
        private string IsValid()
        {
            // Email checks come before the password check, so when both fields are blank only
            // BlankEmail is reported; the password is checked only for being non-empty.
            if (string.IsNullOrEmpty(Email))
                return Strings.BlankEmail;

            if (!IsValidEmail(Email))
                return Strings.InvalidEmail;

            if (string.IsNullOrEmpty(Password))
                return Strings.BlankPassword;

            return string.Empty;
        }

        AccountService accService = AccountService.Instance;

        public async Task ExecuteSignInUserCommand()
        {
            // Returns without a dialog when a sign-in is already running.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                string valid = IsValid();

                if (valid == string.Empty)
                {
                    DialogService.ShowLoading(Strings.SigningIn);

                    if (await ConnectivityService.IsConnected())
                    {
                        // Only Email and Password are set; FullName stays null on this Account.
                        var account = new Account();
                        account.Email = Email;
                        account.Password = Password;

                        var success = await accService.Login(account);

                        DialogService.HideLoading();

                        if (success)
                            App.FetchMainUI(CurrentPageEnum.Home);
                        else
                            DialogService.ShowError(Strings.InvalidCredentials);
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
                // Exceptions are reported and swallowed, and the finally block still clears
                // IsBusy.
                Insights.Report(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
