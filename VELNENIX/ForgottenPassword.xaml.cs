/*
 * Shows a screen for requesting a forgotten password. The view model is set as binding context
 * before the XAML loads, and the navigation bar is then adjusted per platform. The button handler
 * awaits the view model's request and, if that leaves a message, appends it as a label.
 */
using System;
using Xamarin.Forms;

namespace VELNENIX
{
	public partial class ForgottenPassword : ContentPage
	{
		public ForgottenPassword()
		{
			Settings.ActivePage = CurrentPageEnum.Undefined;

			BindingContext = new ForgottenPasswordViewModel();
			InitializeComponent();
			SetUpInterface();
		}

		ForgottenPasswordViewModel ViewModel
		{
			get { return BindingContext as ForgottenPasswordViewModel; }
		}

		private void SetUpInterface()
		{
			lblDescription.Style = Styles.StandardFontLabel;

			// On iOS the navigation bar is hidden, so the title and back-button text are set only
			// on other platforms.
			if (Device.OS == TargetPlatform.iOS)
			{
				NavigationPage.SetHasNavigationBar(this, false);
			}
			else
			{
				Title = Strings.ForgottenPassword;

				// Hide the back button text:
				NavigationPage.SetBackButtonTitle(this,"");
			}
			BackgroundImage = "gradient.jpg";
		}


		async void btnRequestPassword_Clicked(object sender, EventArgs e)
		{
			await ViewModel.ExecutableRequestPasswordUserCommand();

			// Each press that produces a message adds another label, and earlier labels stay.
			if (ViewModel.Message != null)
			{
				messageLayout.Children.Add(new Label(){Text=ViewModel.Message, TextColor=Colours.whiteFontColour});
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
