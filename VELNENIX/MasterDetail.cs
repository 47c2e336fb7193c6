using System;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace VELNENIX
{
	public partial class MasterDetail : MasterDetailPage
	{
		private CogActionViewModel ViewModel {
			get { return BindingContext as CogActionViewModel; }
		}

		private MenuPage menuPage = new MenuPage ();
		private MenuItem selectedMenuItem = new MenuItem ();

		public MasterDetail (CurrentPageEnum pageToLoad)
		{
			//Initializes the ViewModel
			BindingContext = new CogActionViewModel ();

			NavigationPage.SetHasNavigationBar (this, false);

			//Event handler for selecting a menu item
			menuPage.Menu.ItemSelected +=
				async (sender, e) => {
					// Clearing SelectedItem raises ItemSelected again with no item; this check
					// keeps NavigateTo from getting null.
					if (menuPage.Menu.SelectedItem != null) {
						await NavigateTo (e.SelectedItem as MenuItem);
					}
				};

			Master = menuPage;

			//Used if the user is logged in and the quote results notification is clicked.
			if (pageToLoad == CurrentPageEnum.ShareUs) {
				
				Detail = new NavigationPage(new ShareUsPage ());

			//Loads the homepage as the default page for when logged in.
			} else {

				Detail = new NavigationPage(new HomePage ());

			}

			// The menu cannot be opened by swiping.
			IsGestureEnabled = false;

			Settings.ActivePage = CurrentPageEnum.Home;
		}

		//Used for navigation in the side menu bar.
		private async Task NavigateTo(MenuItem menu)
		{
			// Action strings are matched exactly; any other value falls through to creating
			// TargetType.
			if (menu.Action == "LogOut") {
				//Popup to confirm user wants to log out.
				bool result = await DisplayAlert ("Log Out", "Are you sure you want to Log Out? You will not receive any order tracking notifications.", "Yes", "No");

				//User wants to log out.
				if (result == true) {
					await ViewModel.ExecutableLogOutCommand ();
				//User does not want to log out.
				} else {
					// Clearing the selection lets the same item fire ItemSelected when picked
					// again; IsPresented false closes the menu.
					menuPage.Menu.SelectedItem = null;
					Detail = Detail;
					IsPresented = false;
				}
			//Opening web pages
			} else if (menu.Action == "VisitWebsite" || menu.Action == "ElmeVik") {

				// Web pages open outside the app, so the current Detail stays and the menu just
				// closes.
				menuPage.Menu.SelectedItem = null;
				Detail = Detail;
				IsPresented = false;

				if (menu.Action == "VisitWebsite") {
					Device.OpenUri (new Uri ("https://www.luggage-shipping.example/"));
				} else {
					bool result = await DisplayAlert ("Leave App", "Are you sure you want to exit the app and open a new browser window?", "Yes", "No");

					if (result == true) {
						Device.OpenUri (new Uri ("https://www.luggage-shipping.example/quote"));
					} else {
						menuPage.Menu.SelectedItem = null;
						Detail = Detail;
						IsPresented = false;
					}
				}

			//Loading Help or About Us page because of selecting the menu item.
			} else if (menu.Action == "Help" || menu.Action == "About") {

				bool isHelp = false;
				if (menu.Action == "Help") {
					isHelp = true;
				}
				selectedMenuItem = menu;
				Detail = new NavigationPage (new HelpAboutPage (isHelp));
				IsPresented = false;

			//Loading different Content Page because of selecting the menu item.
			} else {

				selectedMenuItem = menu;
				// TargetType must be a Page with a public parameterless constructor, or this line
				// throws.
				var page = (Page)Activator.CreateInstance(menu.TargetType);
				Detail = new NavigationPage (page);
				IsPresented = false;

			}
		}
	}
}
