/*
 * Builds a page that resets the tracked active page and, on Android, sets a transparent title
 * icon.
 */
using XLabs.Platform.Device;
using Xamarin.Forms;

namespace VELNENIX
{
	public partial class TwitterLoginPage : ContentPage
	{
		public TwitterLoginPage()
		{
			// Records that no listed page is currently active.
			Settings.ActivePage = CurrentPageEnum.Undefined;
			InitializeComponent();

			if (Device.OS == TargetPlatform.Android)
			{
				NavigationPage.SetTitleIcon(this, "transparent.png");
			}
		}
	}
}
