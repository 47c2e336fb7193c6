/*
 * Shows a password change form bound to a new ChangePasswordViewModel, and pops itself off the
 * navigation stack once the view model reports a successful save. On Android the page gets the
 * edit-details title and a title icon. On other platforms it gets the change-password title and a
 * cog toolbar item that pushes CogActionPage.
 */
namespace VELNENIX
{
	using System;

	using Xamarin.Forms;

	public partial class ChangePasswordPage:ContentPage
	{
		/// <summary>
		/// Null if BindingContext is ever replaced by an object of another type.
		/// </summary>
		ChangePasswordViewModel ViewModel
		{
			get{ return BindingContext as ChangePasswordViewModel;}
		}

		public ChangePasswordPage()
		{
			Settings.ActivePage = CurrentPageEnum.Undefined;
			this.BindingContext = new ChangePasswordViewModel();
			InitializeComponent();
			SetUpStyles();
			if (Xamarin.Forms.Device.OS == TargetPlatform.Android) {
				this.Title = Strings.EditDetails;
				NavigationPage.SetTitleIcon (this, "transparent.png");
			}
			if (Xamarin.Forms.Device.OS != TargetPlatform.Android) {
				this.Title = Strings.ChangePassword;
				this.ToolbarItems.Add (new ToolbarItem () { 
					Icon = "cog.png", 
					Command = 
						new Command (() => 
							{
								Navigation.PushAsync (new CogActionPage (), true); }) });
			}

			NavigationPage.SetBackButtonTitle (this, "");
		}

		void SetUpStyles ()
		{
			changePasswordStackLayout.BackgroundColor = Colours.AlternateBackgroundColour;
			saveButton.Style = Styles.StandardButtonStyle;

		}

		async void btnSaveDetails_Clicked(object sender, EventArgs e)
		{

			// On false the page stays open so the user can correct the input.
			bool isSaved = await ViewModel.ExecutableSavePasswordUserCommand();

			if (isSaved) {
				await Navigation.PopAsync ();

			}
		}

		public void OnDisappearing(object sender,EventArgs e)
		{
			GC.Collect ();
			GC.Collect (0);
		}
	}
}
