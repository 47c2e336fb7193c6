/*
 * Opens an external quote website when the page appears, either after the user confirms or at once
 * when Settings.OpenSite is set, then switches the enclosing tabbed page back to its first tab.
 */
using System;

using Xamarin.Forms;

namespace VELNENIX
{
	public partial class ElmeVikSitePage : ContentPage
	{
		public ElmeVikSitePage()
		{
            Settings.ActivePage = CurrentPageEnum.Undefined;

            InitializeComponent();

            ToolbarItems.Add(new ToolbarItem
            {
                Icon = "cog.png",
                Command = new Command(() => Navigation.PushAsync(new CogActionPage()))
            });
		}

        async void OnAppearing(object sender, EventArgs e)
        {
            if (!Settings.OpenSite)
            {
                var response = await DisplayAlert("Leave App", "Are you sure you want to exit the app and open a new browser window?", "Yes", "No");

                if (response)
                {
                    Device.OpenUri(new Uri("https://www.luggageshipper.example/quote"));
                }
            }
            else
            {
                // The flag is cleared so that the next appearance asks for confirmation again.
                Settings.OpenSite = false;

                // An empty stored website falls back to the default quote address.
                if (Settings.Website == string.Empty)
                {
                    Device.OpenUri(new Uri("https://www.luggageshipper.example/quote"));
                }
                else
                {
                    Device.OpenUri(new Uri(Settings.Website));
                }
            }

            // On the main thread, the grandparent tabbed page is moved to its first child.
            Device.BeginInvokeOnMainThread(() =>
            {
                var masterPage = this.Parent.Parent as TabbedPage;

                masterPage.CurrentPage = masterPage.Children[0];
            });
        }
	}
}
