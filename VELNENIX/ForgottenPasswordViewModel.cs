/*
 * Flow for a reset request: ExecutableRequestPasswordUserCommand guards on IsBusy, validates the
 * email, checks connectivity and then calls AccountService.ForgottenPassword. After the call
 * completes, it copies the service's ForgottenPasswordMessage into Message and shows a success or
 * error dialog depending on the returned flag.
 */
using System;
using System.Threading.Tasks;
using Xamarin;

namespace VELNENIX
{
    /// <summary>
    /// Sends a password reset request for the entered email and keeps the server's message.
    /// </summary>
    public class ForgottenPasswordViewModel : BaseViewModel
    {
        String email;
        public String Email
        {
            get { return email; }
            set { email = value; OnPropertyChanged("Email"); }
        }

        String message;
        public String Message
        {
            get { return message; }
            set { message = value; OnPropertyChanged("Message"); }
        }

        /// <summary>
        /// Returns an empty string when the email passes, otherwise the message to show.
        /// </summary>
        private string IsValid()
        {
            // Blank is checked before format, so an empty email gets BlankEmail rather than
            // InvalidEmail.
            if (string.IsNullOrEmpty(Email))
                return Strings.BlankEmail;

            if (!IsValidEmail(Email))
                return Strings.InvalidEmail;

            return string.Empty;
        }

        AccountService accService = AccountService.Instance;

        public async Task ExecutableRequestPasswordUserCommand()
        {
            // A second tap while a request is running is ignored silently, with no dialog.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                string valid = IsValid();

                if (valid == string.Empty)
                {
                    DialogService.ShowLoading(Strings.RequestPassword);

                    if (await ConnectivityService.IsConnected())
                    {
                        var success = await accService.ForgottenPassword(Email);

                        DialogService.HideLoading();

                        // Message is copied after every completed call, failed or not, so a failed
                        // request can still put the service's text on screen.
                        Message = accService.ForgottenPasswordMessage;

                        if (success)
                            DialogService.ShowSuccess(Strings.PasswordRequest);
                        else
                            DialogService.ShowError(Strings.ErrorOccurred);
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
                // Exceptions are reported and swallowed, so the returned task completes normally.
                Insights.Report(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
