/*
 * Shows a web page titled Help or About, chosen by the constructor flag; the web view replaces
 * whatever content the XAML set up.
 */
using Xamarin.Forms;

namespace VELNENIX
{
	public partial class HelpAboutPage : ContentPage
	{
		public HelpAboutPage(bool isHelp)
		{
			Settings.ActivePage = CurrentPageEnum.Undefined;
			InitializeComponent();

			NavigationPage.SetTitleIcon(this,"transparent.png");

			if (isHelp)
			{
				Title="Help";
				Content = new WebView()
				{
					Source =  "http://luggage-service.example/help"
				};
			}
			else
			{
				Title="About";
				Content = new WebView()
				{
					Source =  "http://luggage-service.example/about"
				};
			}
		}
	}
}
