using Plugin.Settings;
using Xamarin.Forms;

namespace VELNENIX
{
	public class WebPage : BasePage
	{
        WebView webView;
        string url;
        string title;

        /// <summary>
        /// Both values are stored before SetupUserInterface, which reads them.
        /// </summary>
        public WebPage(string urlToOpen, string pageTitle)
		{
            url = urlToOpen;
            title = pageTitle;

			SetupUserInterface();
		}
        
        #region Private methods

		private void SetupUserInterface()
		{
			// A transparent title icon keeps the Android navigation bar plain.
			if (Device.OS == TargetPlatform.Android)
			{
				// Show a blank image as the title icon so that nothing out of the ordinary appears in the Navigation Bar
				NavigationPage.SetTitleIcon(this, "transparent.png");
			}

			Title = title;

			webView = new WebView
			{
			    Source = url
			};

			Content = webView;
		}

        #endregion
    }
}
