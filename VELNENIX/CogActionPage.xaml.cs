/*
 * Builds a settings-style page entirely in code, with four full-width buttons centred in a padded
 * stack and a small version label beneath them. The page creates its own view model, which only
 * the log-out button uses. Log out asks for confirmation before awaiting the view model command.
 * The help and about buttons push the same page type with a different flag, and the website button
 * opens an external browser.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VELNENIX
{
	public partial class CogActionPage : ContentPage
	{
		/// <summary>
		/// Yields null whenever the binding context is not this view model type.
		/// </summary>
		private CogActionViewModel ViewModel { get { return BindingContext as CogActionViewModel; } }	

		public CogActionPage ()
		{
			Settings.ActivePage = CurrentPageEnum.Undefined;

			InitializeComponent ();

			// Set after InitializeComponent so the ViewModel property has a context to cast.
			BindingContext = new CogActionViewModel ();

			if (Device.OS == TargetPlatform.Android) {
				NavigationPage.SetTitleIcon (this, "transparent.png");
			}
				
			Title = "Options";

			NavigationPage.SetBackButtonTitle (this, "");

			var rootLayout = new StackLayout {
				Padding = new Thickness (20, 20, 20, 20),
				BackgroundColor = Colours.BackgroundColour,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			var buttonLayout = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand };

			var logOutButton = new VELNENIXButton { 
				Style = Styles.StandardButtonStyle, 
				StyleId = "btnLogOut", 
				Text = Strings.LogOut, 
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			// The command runs only when the user picks "Yes".
			logOutButton.Clicked += async (sender, e) => {
				var response = await DisplayAlert("Log Out", "Are you sure you want to Log Out? You will not receive any order tracking notifications.", "Yes", "No");
				if (response) {
					await ViewModel.ExecutableLogOutCommand();
				}
			};

			var visitWebsiteButton = new VELNENIXButton { 
				Text = Strings.VisitWebsite, 
				Style = Styles.StandardButtonStyle,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				StyleId = "btnVisitWebsite"
			};
			visitWebsiteButton.Clicked += (sender, e) => {
				Device.OpenUri(new Uri("https://www.elmevik.com/"));
			};

			var helpButton = new VELNENIXButton { 
				Style = Styles.StandardButtonStyle, 
				StyleId = "btnHelp", 
				Text = Strings.Help, 
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			// Passes true to the help/about page, where the about button passes false.
			helpButton.Clicked += (sender, e) => {
				Navigation.PushAsync(new HelpAboutPage(true));
			};

			var aboutUsButton = new VELNENIXButton { 
				Style = Styles.StandardButtonStyle, 
				StyleId = "btnAbout", 
				Text = Strings.AboutUs, 
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			aboutUsButton.Clicked += (sender, e) => {
				Navigation.PushAsync(new HelpAboutPage(false));
			};

			// Insertion order fixes the top-to-bottom button order, with log out last.
			buttonLayout.Children.Add (visitWebsiteButton);
			buttonLayout.Children.Add (helpButton);
			buttonLayout.Children.Add (aboutUsButton);
			buttonLayout.Children.Add (logOutButton);

			rootLayout.Children.Add (buttonLayout);

			rootLayout.Children.Add (
				new Label {
					Text = "Version: " + DependencyService.Get<IVersionNumber>().GetVersionNumber () + " | ElmeVik: " + Strings.ElmeVikPhoneNumber,
					FontSize = 10,
					HorizontalOptions = LayoutOptions.Center,
					StyleId = "lblVersion"
				});

			Content = rootLayout;
		}	
	}
}
