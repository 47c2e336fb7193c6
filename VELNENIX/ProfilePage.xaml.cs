/*
 * Shows a Facebook or Twitter profile in a WebView picked by the flag, resets the active-page
 * setting, and sets an Android-only title icon.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VELNENIX
{
	public partial class ProfilePage : ContentPage
	{
		public ProfilePage (bool isFacebook)
		{
			Settings.ActivePage = CurrentPageEnum.Undefined;
			InitializeComponent ();
            if (isFacebook)
            {
                // Assigning Content replaces whatever layout InitializeComponent loaded from XAML.
                Content = new WebView { Source = "https://www.facebook.com/examplepage/?fref=ts" };
            }
            else
            {
                Content = new WebView { Source = "https://twitter.com/examplepage" };
            }

            if (Device.OS == TargetPlatform.Android)
            {
                NavigationPage.SetTitleIcon(this, "transparent.png");
            }
	    }
	}
}
