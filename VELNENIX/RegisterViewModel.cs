/*
 * Registers a new user, signs them in and then opens the home screen. The form binds to the name,
 * email, password, confirmation, reason and newsletter properties. RegisterUserCommand runs
 * ExecuteRegisterUserCommand, which calls IsValid first, then CreateAccount, then SignIn, and
 * calls NavigateToMainUI only when both service calls succeed. It shares the AccountService
 * singleton: it reads the reason list from it at construction and relies on it to hold the account
 * between the register and login calls.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ElmeVik.ApiService;
using Xamarin.Forms;
using Xamarin;

namespace VELNENIX
{
    /// <summary>
    /// Collects registration details, checks them, creates the account and then signs in.
    /// </summary>
    public class RegisterViewModel : BaseViewModel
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

        String password;
        public String Password
        {
            get { return password; }
            set { password = value; OnPropertyChanged("Password"); }
        }

        String confirmPassword;
        public String ConfirmPassword
        {
            get { return confirmPassword; }
            set { confirmPassword = value; OnPropertyChanged("ConfirmPassword"); }
        }

        ICollection<ReasonForUsingUs> reasonsForUsingUs;
        public ICollection<ReasonForUsingUs> ReasonsForUsingUs
        {
            get { return reasonsForUsingUs; }
            set { reasonsForUsingUs = value; OnPropertyChanged("ReasonsForUsingUs"); }
        }

        int reasonForUsingUsID;
        public int ReasonForUsingUsID
        {
            get { return reasonForUsingUsID; }
            set { reasonForUsingUsID = value; OnPropertyChanged("ReasonForUsingUsID"); }
        }

        bool subscribeToNewsletter;
        public bool SubscribeToNewsletter
        {
            get { return subscribeToNewsletter; }
            set { subscribeToNewsletter = value; OnPropertyChanged("SubscribeToNewsletter"); }
        }

        Command registerUserCommand;
        public Command RegisterUserCommand
        {
            get
            {
                return registerUserCommand ??
                    (registerUserCommand = new Command(async () => await ExecuteRegisterUserCommand()));
            }
        }

        /// <summary>
        /// Returns an empty string when every check passes, otherwise the message for the first
        /// check that fails, in the order written.
        /// </summary>
        private string IsValid()
        {
            // The blank checks use IsNullOrEmpty, so a value made only of spaces, such as "   ",
            // passes them.
            if (string.IsNullOrEmpty(FullName))
                return Strings.BlankFullName;

            if (string.IsNullOrEmpty(Email))
                return Strings.BlankEmail;

            if (string.IsNullOrEmpty(Password))
                return Strings.BlankPassword;

            // The address pattern is matched case-insensitively and must cover the whole string.
            if (!IsValidEmail(Email))
                return Strings.InvalidEmail;

            // Accepted email length is 6 to 511 characters.
            if (Email.Length <= 5 || Email.Length >= 512)
                return Strings.InvalidEmail;

            // Accepted password length is 5 to 63 characters.
            if (Password.Length <= 4 || Password.Length >= 64)
                return Strings.InvalidPassword;

            // The comparison is exact and case-sensitive, so "Secret1" against "secret1" fails,
            // and a null ConfirmPassword fails against any password that got this far.
            if (Password != ConfirmPassword)
                return Strings.InvalidConfirmPassword;

            // An ID of zero means no reason has been chosen.
            if (ReasonForUsingUsID == 0)
                return Strings.InvalidReasonForUsing;

            return string.Empty;
        }
        

        AccountService accService = AccountService.Instance;

        public RegisterViewModel()
        {
            // The collection is read once; if the service later assigns a new one, this view model
            // keeps the old reference.
            this.ReasonsForUsingUs = accService.ReasonsForUsingUs;
        }

        public async Task<bool> ExecuteRegisterUserCommand()
        {
            // A second tap while a run is in progress returns false without any dialog.
            if (IsBusy)
                return false;

            IsBusy = true;

            try
            {
                string valid = IsValid();

                // An empty result from IsValid means every check passed.
                if (valid == string.Empty)
                {
                    // The loading dialog opens only after validation passes, so the
                    // validation-error branch has nothing to hide.
                    DialogService.ShowLoading(Strings.Registering);

                    bool conn = await ConnectivityService.IsConnected();

                    if (conn)
                    {
                        var success = await CreateAccount();

                        // The dialog is hidden before signing in, so no loading indicator shows
                        // while SignIn runs.
                        DialogService.HideLoading();

                        if (success)
                        {
                            // Signs in with the account the service holds after registering, so
                            // Register has to set accService.Account first.
                            var signIn = await SignIn();

                            if (signIn)
                            {
                                NavigateToMainUI();
                                // This returns true only when registration and sign-in both
                                // succeed; the finally block still clears IsBusy.
                                return true;
                            }
                            else
                                DialogService.ShowError(Strings.ErrorOccurred);
                        }
                        else
                        {
                            // A registration failure and a later sign-in failure show the same
                            // ErrorOccurred message, so the user cannot tell them apart.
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
                // Any exception, from validation through navigation, is reported and ends with the
                // generic error; HideLoading runs here even when the dialog was already hidden.
                Insights.Report(ex);
                DialogService.HideLoading();
                DialogService.ShowError(Strings.ErrorOccurred);
            }
            finally
            {
                IsBusy = false;
            }
            return false;
        }
        private async Task<bool> CreateAccount()
        {
            // The account carries only the name, email and password; the reason ID and the
            // newsletter choice go to Register as separate arguments.
            var account = new Account();
            account.FullName = FullName;
            account.Email = Email;
            account.Password = Password;

            return await accService.Register(account, ReasonForUsingUsID, SubscribeToNewsletter);
        }
        /// <summary>
        /// Uses accService.Account rather than the fields on this view model.
        /// </summary>
        private async Task<bool> SignIn()
        {
            return await accService.Login(accService.Account);
        }
        private void NavigateToMainUI()
        {
            // Hands control to App, asking for the main interface opened on the Home page.
            App.FetchMainUI(CurrentPageEnum.Home);
        }
    }
}
