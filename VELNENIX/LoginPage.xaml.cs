using Xamarin.Forms;

namespace VELNENIX
{
	public partial class LoginPage : ContentPage
	{
		public LoginPage ()
		{
			this.InitializeComponent ();

			// No app page counts as active while the login screen is shown.
			Settings.ActivePage = CurrentPageEnum.Undefined;

			/////////////////////////////
			//Changes the title icon of the application for the login screen on Android.
			//This could not be done in the XAML.
			if (Device.OS == TargetPlatform.Android) {
				NavigationPage.SetTitleIcon (this, "transparent.png");
			}
			/////////////////////////////
		}
	}
}
