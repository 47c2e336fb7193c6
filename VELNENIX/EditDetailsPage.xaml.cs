using System;
using Xamarin.Forms;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace VELNENIX
{
	public partial class EditDetailsPage : ContentPage
	{

		public EditDetailsPage()
		{
			Settings.ActivePage = CurrentPageEnum.Undefined;
			InitializeComponent();

			BindingContext = new EditDetailsViewModel();

			SetUpEventHandlers();

			// iOS shows the transparent title icon with the My Account title; other platforms get
			// the Edit Details title and a cog toolbar button.
			if(Device.OS == TargetPlatform.iOS)
			{
				NavigationPage.SetTitleIcon(this,"transparent.png");
				Title = Strings.MyAccount;
			}
			else
			{
				Title = Strings.EditDetails;

				// Add the cog button for better navigation.
				ToolbarItems.Add(new ToolbarItem()
				                 {
									Icon="cog.png",
									Command = new Command(()=> 
										{ 
											// PushAsync is not awaited, so the command returns
											// before the push completes.
											Navigation.PushAsync(new CogActionPage());
										})
				});


			}

			// Hide the back button text:
			NavigationPage.SetBackButtonTitle(this,"");
		}

		EditDetailsViewModel ViewModel
		{
			get { return BindingContext as EditDetailsViewModel; }
		}

		private void SetUpEventHandlers()
		{
			// Go to change password page
			btnChangePassword.Clicked += delegate 
			{ 
				Navigation.PushAsync(new ChangePasswordPage()); 
			};
		}

		async void btnSaveDetails_Clicked(object sender, EventArgs e)
		{
			bool edited = await ViewModel.ExecutableSaveDetailsUserCommand();
			// Only a save that returns true pops this page; on false the user stays here with the
			// entered details.
			if(edited)
			{
				// Pop to the last page
				await Navigation.PopAsync();
			}
				
		}


		/// <summary>
		/// On Disappearing event handler
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		public void OnDisappearing(object sender, EventArgs e) {
			GC.Collect ();
			GC.Collect (0);
		}
	}
}
