/*
 * Code-behind for the sign-in screen. The constructor resets the active page, binds a new
 * SignInViewModel and builds the XAML controls. It then styles the page for the platform and wires
 * up the navigation handlers. The sign-in button passes the work to the view model's sign-in
 * command, but only when the view model is not busy and no authentication token is held. The
 * register and forgotten-password buttons push their pages onto the navigation stack.
 */
using Plugin.Settings;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VELNENIX
{
    public partial class SignInPage : ContentPage
    {
        /// <summary>
        /// BindingContext is cast on each access, so this returns null if the context is replaced
        /// by another type.
        /// </summary>
        private SignInViewModel ViewModel
        {
            get { return BindingContext as SignInViewModel; }
        }

        #region Constructor

        public SignInPage()
        {
            Settings.ActivePage = CurrentPageEnum.Undefined;
            // The view model is set first so that ViewModel is not null in the handlers wired up
            // below.
            BindingContext = new SignInViewModel();

            // Initialize user interface
            InitializeComponent ();
            SetupUserInterface();
            SetupEventHandlers();
        }

        private void SetupUserInterface()
        {
            if (Device.OS == TargetPlatform.Android)
            {
                // Hide the navigation bar
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {
                Title = "Sign In";
                NavigationPage.SetBackButtonTitle(this, "");
            }

            BackgroundImage = "gradient.jpg";
        }

        private void SetupEventHandlers()
        {
            emailEntry.Completed += (sender, e) => passwordEntry.Focus();
            registerButton.Clicked += (sender, e) => Navigation.PushAsync(new SignUpPage());
            forgottenPasswordButton.Clicked += (sender, e) => Navigation.PushAsync(new ForgottenPassword());
        }

        #endregion

        #region Event Handlers

        public void OnDisappearing(object sender, EventArgs e)
        {
            // To save memory as much as possible make sure we are clearing stuff before we hit the garbage collector.
            GC.Collect();
            GC.Collect(0);
        }


        private async void btnSignIn_Clicked(object sender, EventArgs e)
        {
            if(ViewModel.IsBusy)
                return;

            // A non-empty token means a session already exists, so the sign-in command is skipped.
            if(string.IsNullOrEmpty(AccountService.Instance.AuthenticationToken))
                await ViewModel.ExecuteSignInUserCommand();
            else
                return;
        }

        #endregion
    }
}
