/*
 * Shows a contact page with a "CALL" heading and intro text, then phone numbers taken from the
 * view model's current orders, then an email button. The constructor binds a ContactUsViewModel
 * and adds platform-specific title or toolbar items. The page body is built in code by
 * SetupUserInterface once OnAppearing has the orders. IntroductionLayout and NumbersLayout make
 * the same test on CurrentOrders, so the intro wording matches the numbers shown: with orders, one
 * tappable row per distinct number; without, a single GB row. Tapping a number dials it through
 * the IDialCall dependency service.
 */
using System;
using System.Collections.Generic;
using ElmeVik.ApiService;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VELNENIX
{
	public partial class ContactUsPage : ContentPage
	{
		private bool isIOS = Device.OnPlatform (true, false, false);
		/// <summary>
		/// Yields null if BindingContext is ever set to something other than a ContactUsViewModel,
		/// and OnAppearing and the layout builders would then throw on it.
		/// </summary>
		private ContactUsViewModel ViewModel { get { return BindingContext as ContactUsViewModel; } }	

		public ContactUsPage ()
		{
			Settings.ActivePage = CurrentPageEnum.Undefined;
			// Must stay a ContactUsViewModel, because the ViewModel property reads it back with an
			// "as" cast.
			BindingContext = new ContactUsViewModel ();

			InitializeComponent ();

			Title = "Contact Us";

			// Android only sets a transparent title icon. Every other platform gets a cog toolbar
			// item whose command pushes CogActionPage with animation; the push is not awaited.
			if (Device.OS == TargetPlatform.Android) {
				NavigationPage.SetTitleIcon (this, "transparent.png");
			} else {
				ToolbarItems.Add (new ToolbarItem {
					Icon = "cog.png",
					Command = new Command (() => {
						Navigation.PushAsync (new CogActionPage (), true);
					})
				});
			}

			// An empty title here makes pages pushed from this one show a back button with no
			// text.
			NavigationPage.SetBackButtonTitle (this, "");
		}

		/// <summary>
		/// Orders are fetched only while CurrentOrders is null, so later appearances reuse the
		/// first result. The UI is rebuilt every time. It must come after the fetch, because
		/// IntroductionLayout and NumbersLayout read CurrentOrders.Count; with none fetched they show the GB number.
		/// </summary>
		public async void OnAppearing (object sender, EventArgs e) {
			if (ViewModel.CurrentOrders == null) {
					await ViewModel.ExecuteFetchCurrentOrdersCommand ();
			}

			SetupUserInterface ();
		}

		public void OnDisappearing (object sender, EventArgs e) {
			GC.Collect ();
			GC.Collect (0);
		}

		/// <summary>
		/// Builds a new view tree on each call and replaces Content, so views from an earlier
		/// appearance are dropped. The sections stack top to bottom as intro, numbers, email.
		/// </summary>
		private void SetupUserInterface () {
			var scrollView = new ScrollView ();
			var rootLayout = new StackLayout { BackgroundColor = Colours.BackgroundColour, Spacing = 0 };
			var layout = new StackLayout { 
				Orientation = StackOrientation.Vertical, 
				HorizontalOptions = LayoutOptions.FillAndExpand, 
				BackgroundColor = Colours.BackgroundColour, 
				Spacing = 0,
				Padding = new Thickness(0)
			};

			layout.Children.Add (IntroductionLayout ());
			layout.Children.Add (NumbersLayout ());
			layout.Children.Add (EmailLayout ());

			rootLayout.Children.Add (layout);

			scrollView.Content = rootLayout;

			Content = scrollView;
		}

		private View IntroductionLayout () {
			var layout = new StackLayout { BackgroundColor = Colours.AlternateBackgroundColour };
			var titleLayout = new StackLayout { 
				Orientation = StackOrientation.Vertical, 
				HorizontalOptions = LayoutOptions.Center, 
				VerticalOptions = LayoutOptions.Center,
				Padding = new Thickness(0,20,0,0)
			};
			var topLineLayout = new StackLayout { 
				Orientation = StackOrientation.Horizontal, 
				HorizontalOptions = LayoutOptions.Center, 
				VerticalOptions = LayoutOptions.Center
			};
			topLineLayout.Children.Add (new BoxView { Color = Colours.AttentionButtonBackgroundColour, HeightRequest = 2});
			titleLayout.Children.Add (topLineLayout);
			titleLayout.Children.Add (new VELNENIXLabel { Text = "CALL", Style = Styles.TitleFontVELNENIXLabel, StyleId = "lblTrackingTitle" });
			var bottomLineLayout = new StackLayout { 
				Orientation = StackOrientation.Horizontal, 
				HorizontalOptions = LayoutOptions.Center, 
				VerticalOptions = LayoutOptions.Center
			};
			bottomLineLayout.Children.Add (new BoxView { Color = Colours.AttentionButtonBackgroundColour, HeightRequest = 2});
			titleLayout.Children.Add (bottomLineLayout);
			layout.Children.Add (titleLayout);
			var labelLayout = new StackLayout { Padding = new Thickness (20, 5, 20, 15)};
			layout.Children.Add (labelLayout);
			// A null list and an empty list both fall to the no-orders text, matching the fallback
			// test in NumbersLayout.
			if (ViewModel.CurrentOrders != null && ViewModel.CurrentOrders.Count > 0) {
				labelLayout.Children.Add (new VELNENIXBoldLabel {
					Text = "Please find below the relevant contact numbers for all of your current orders",
					Style = Styles.StandardFontLabelBold,
					StyleId = "lblContactUsIntro",
					HorizontalTextAlignment = TextAlignment.Center
				});
			} else {
				labelLayout.Children.Add (new VELNENIXBoldLabel {
					Text = "You have no current orders. Please find below our GB number",
					Style = Styles.StandardFontLabel,
					StyleId = "lblContactUsIntro",
					HorizontalTextAlignment = TextAlignment.Center
				});
			}
			return layout;
		}

		private View NumbersLayout () {
			var layout = new StackLayout { 
				Spacing = 0,
			};
			layout.Children.Add(new BoxView{Color = Colours.CellSeparatorColour, HeightRequest = 0.5});
			var numberLayout = new StackLayout {Padding = new Thickness(0,20), Spacing = 20};
			if(ViewModel.CurrentOrders != null && ViewModel.CurrentOrders.Count > 0) {
				// Numbers are de-duplicated by PhoneNumber across all orders, and the first entry
				// seen wins. For example, if two orders both list the same number, only one row
				// appears, showing the first entry's CountryIso and Description. Orders whose
				// ContactNumbers are all duplicates or empty add nothing. No GB fallback is added
				// in that case, so the list can end up empty.
				var usedNumbers = new List<string>();
				foreach(JourneyDetail order in ViewModel.CurrentOrders) {
					foreach(ContactNumber num in order.ContactNumbers) {
						if(!usedNumbers.Contains(num.PhoneNumber)) {
							numberLayout.Children.Add(ContactFormat(num));
							// Each number row is followed by its own thin separator.
							numberLayout.Children.Add(new BoxView {BackgroundColor = Colours.CellSeparatorColour, HeightRequest = 0.5, HorizontalOptions = LayoutOptions.FillAndExpand});
							usedNumbers.Add (num.PhoneNumber);
						}
					}
				}
			} else {
				// Used only when there are no current orders. It builds the same three-part row as
				// ContactFormat, with fixed text.
				var gbCallLayout = new StackLayout { 
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					BackgroundColor = Colours.BackgroundColour,
					Padding = new Thickness(20)
				};
				gbCallLayout.Children.Add (new VELNENIXBoldLabel { Text = "GB", Style = Styles.StandardFontLabelBoldOrange, HorizontalOptions = LayoutOptions.CenterAndExpand });
				var gbNumberLabel = new Label {
					Text = "+44 1 632 960 000",
					Style = Styles.TitleFontVELNENIXLabelBlue,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					StyleId = "lblNumber"
				};
				// The tap resolves the platform's IDialCall implementation at tap time and dials
				// the same fixed number the label shows.
				gbNumberLabel.GestureRecognizers.Add (new TapGestureRecognizer { Command = new Command(()=> {
					DependencyService.Get<IDialCall>().Dial("+44 1 632 960 000");
				})});
				gbCallLayout.Children.Add (gbNumberLabel);
				gbCallLayout.Children.Add (
					new Label {
						Text = "Calls are charged at UK local rate",
						Style = Styles.StandardFontLabel,
						HorizontalOptions = LayoutOptions.CenterAndExpand,
						StyleId = "lblNumberDescription"
					});
				numberLayout.Children.Add (gbCallLayout);
				numberLayout.Children.Add(new BoxView {BackgroundColor = Colours.CellSeparatorColour, HeightRequest = 0.5, HorizontalOptions = LayoutOptions.FillAndExpand});
			}
			layout.Children.Add (numberLayout);
			return layout;
		}

		private View EmailLayout () {
			var layout = new StackLayout { Padding = new Thickness(60,30), BackgroundColor = Colours.BackgroundColour };
			var emailButton = new VELNENIXCurvedButton { 
				Style = Styles.StandardButtonStyle,
				Image = "email.png",
				StyleId = "emailButton",
				Text = "Email us"
			};
			// Hands a mailto URI to the device, which opens whichever mail handler is registered.
			emailButton.Clicked += (sender, e) => {
				Device.OpenUri(new Uri("mailto:help@elmevik.com"));
			};
			layout.Children.Add (emailButton);
			return layout;
		}

		/// <summary>
		/// Builds one horizontal row: country code, tappable number and charge note. For a
		/// Description of "UK local rate", the note reads "Calls are charged at UK local rate",
		/// which is the same text as the GB row.
		/// </summary>
		private View ContactFormat (ContactNumber contactNumber) {
			var numberLayout = new StackLayout { 
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Colours.BackgroundColour
			};
			numberLayout.Children.Add(new VELNENIXBoldLabel { Text = contactNumber.CountryIso, Style = Styles.StandardFontLabelBoldOrange, HorizontalOptions = LayoutOptions.CenterAndExpand});
			var numberLabel = new Label {
				Text = contactNumber.PhoneNumber,
				Style = Styles.TitleFontVELNENIXLabelBlue,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				StyleId = "lblNumber"
			};
			// The lambda captures this row's contactNumber, so each row dials its own number.
			numberLabel.GestureRecognizers.Add (new TapGestureRecognizer { Command = new Command(()=> {
				DependencyService.Get<IDialCall>().Dial(contactNumber.PhoneNumber);
			})});
			numberLayout.Children.Add (numberLabel);
			numberLayout.Children.Add (
				new Label {
					Text = "Calls are charged at " + contactNumber.Description,
					Style = Styles.StandardFontLabel,
					StyleId = "lblNumberDescription",
					HorizontalOptions = LayoutOptions.CenterAndExpand
				});
			return numberLayout;
		}
	}
}
