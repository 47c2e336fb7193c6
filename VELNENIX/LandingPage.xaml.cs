/*
 * Landing screen that hides the navigation bar, chooses a background image by the device's
 * reported hardware model, and sends the user to sign-up or sign-in. The constructor builds the
 * XAML controls, marks no page as active in Settings, and then sets up the look and the button
 * handlers.
 */
using System;
using System.Linq;

using Xamarin.Forms;

using XLabs.Ioc;
using XLabs.Platform.Device;

namespace VELNENIX
{
    public partial class LandingPage : ContentPage
    {

        public LandingPage()
        {
            // Creates the controls declared in XAML, including registerButton and signInButton, so
            // it must run before SetupEventHandlers subscribes to them.
            InitializeComponent();

            // Set Page
            Settings.ActivePage = CurrentPageEnum.Undefined;

            // Setup UI
            SetupUserInterface();

            // Setup Event Handlers
            SetupEventHandlers();



        }


        // Private Methods


        private void SetupUserInterface()
        {

            // Set Background
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "");

            BackgroundImage = "background.jpg";
            IDevice device = Resolver.Resolve<IDevice>();
            // Substring match on the model string: models containing "iPhone 5" or "iPhone SE" get
            // background5.jpg, and every other model keeps background.jpg.
            if (device.HardwareVersion.Contains("iPhone 5") || device.HardwareVersion.Contains("iPhone SE"))
            {
                BackgroundImage = "background5.jpg";
            }
        }

        private void SetupEventHandlers()
        {

            registerButton.Clicked += (sender, e) => Navigation.PushAsync(new SignUpPage());
            signInButton.Clicked += (sender, e) => Navigation.PushAsync(new SignInPage());

        }









    }
}
