/*
 * Builds a page that shows the user's reward points and a list of social bonuses, and runs the
 * Facebook and Twitter flows that earn them. When the page appears it fetches bonuses through its
 * view model and then builds its content once. That content is a scroll view inside a popup
 * layout, so a confirmation frame can float over it. Tapping a bonus row calls ApplyBonus, which
 * logs the user in if needed, then opens ShowPopUp in Facebook-post, tweet or follow mode. The
 * shared popUpShowing flag blocks new bonus taps while a popup is open, and the confirm button
 * hands the edited text to the view model.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using XLabs.Ioc;
using XLabs.Platform.Device;
using Xamarin.Forms;

namespace VELNENIX
{
	public partial class ShareUsPage : ContentPage
	{
        /// <summary>
        /// Device.OnPlatform takes the iOS, Android and Windows Phone values in that order, so this
        /// is true only on iOS. It narrows the popup frame, adds a scroll wrapper, aligns icons to
        /// the top and changes which login outcomes pop the login page.
        /// </summary>
        private bool isIOS = Device.OnPlatform(true, false, false);
        /// <summary>
        /// Set to false only by the Facebook callback, when a cancel arrives on a platform other
        /// than Android.
        /// </summary>
        private bool fbInstalled = true;
		/// <summary>
		/// Once true, SetupUserInterface does nothing, so the content is built on the first
		/// OnAppearing only; setting it before the page appears skips the build entirely.
		/// </summary>
		public bool IsNotFirst { get; set; }
		/// <summary>
		/// The as cast yields null if BindingContext is ever replaced with something other than a
		/// ShareUsViewModel, and most ViewModel uses in this class would then throw
		/// NullReferenceException.
		/// </summary>
		private ShareUsViewModel ViewModel { get { return BindingContext as ShareUsViewModel; } }
        /// <summary>
        /// Hosts the scrolled page content and the popup frames that ShowPopUp places over it.
        /// </summary>
        private VELNENIXPopupLayout _PopUpLayout = new VELNENIXPopupLayout();
        private ScrollView scroll = new ScrollView();
        /// <summary>
        /// Kept as a field and appended to in SetupUserInterface; because that runs once, its two
        /// sections are added only once.
        /// </summary>
        private StackLayout rewardsLayout = new StackLayout() { BackgroundColor = Colours.AlternateBackgroundColour, Padding = new Thickness(0, 0)};
        /// <summary>
        /// True from the moment a popup frame is shown until its Confirm or Cancel button is
        /// tapped; ApplyBonus ignores taps and SetupUserInterface skips its build while it is set.
        /// </summary>
        private bool popUpShowing = false;

		public ShareUsPage()
		{
			Settings.ActivePage = CurrentPageEnum.Undefined;
            // Set first so the ViewModel property resolves to this instance for every later
            // handler.
            BindingContext = new ShareUsViewModel();
			InitializeComponent();
			SetUpView();
            // Registers this page's handler on the static App hook, replacing any earlier one, so
            // only the latest instance receives it. The token is either a Facebook access token or
            // the literal cancelled. A real token opens the Facebook-post popup; a cancel pops
            // this page on Android and elsewhere shows the not-installed error.
            App.PostSuccessFacebookAction = async (token) => {
                if (token != "cancelled") {
                    await ShowPopUp(token, false);
                } else if (Device.OS == TargetPlatform.Android) {
                    await Navigation.PopAsync();
                } else {
                    fbInstalled = false;
                    DialogService.ShowError(Strings.FacebookNotInstalled);
                }
            };
		}

        /// <summary>
        /// Builds and shows a confirmation frame. A non-empty token means a Facebook post, an empty
        /// token with isFollow false means a tweet, and an empty token with isFollow true means a
        /// follow. Any exception during the build shows a generic error instead of a popup and
        /// leaves popUpShowing unchanged.
        /// </summary>
        private async Task ShowPopUp(string token, bool isFollow) {
            try {
                var frame = new Frame {
                    WidthRequest = 300,
                    HeightRequest = 220,
                    OutlineColor = Color.Blue,
                    BackgroundColor = Colours.FormBackgroundColour
                };

                // iOS gets a narrower frame, 260 instead of 300, which also changes the horizontal
                // offset computed below.
                if (isIOS) {
                    frame.WidthRequest = 260;
                }

                var outerLayout = new StackLayout {
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                var horizontalLayout = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                var title = "";
                var editLabel = "";
                var buttonText = "";

                // The token check comes first, so a non-empty token always selects the Facebook
                // texts even if isFollow is true.
                if (token != "") {
                    title = "Post to your wall";
                    editLabel = "Change/edit your post:";
                    buttonText = "Share";
                } else if (!isFollow ) {
                    title = "Tweet about ElmeVik";
                    editLabel = "Change/edit your tweet:";
                    buttonText = "Tweet";
                } else {
                    title = "Follow ElmeVik";
                    editLabel = "Hit Confirm to follow ElmeVik";
                    buttonText = "Confirm";
                    // Follow mode has no editor, so its frame is shorter, 180 instead of 220.
                    frame.HeightRequest = 180;
                }

                outerLayout.Children.Add(new Label {
                    Text = title,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Style = Styles.TitleFontLabel
                });

                outerLayout.Children.Add(new Label {
                    Text = editLabel
                });

                // Created in every mode so the Confirm handler can read its text, but added to the
                // layout only when not following.
                var additionalText = new VELNENIXShareEditor() {
                    HeightRequest = 80,
                    Style = Styles.StandardVELNENIXEntryStyle
                };

                if (!isFollow) {
                    if (token == "") {
                        // The tweet is pre-filled with the stored share text and the affiliate
                        // link on a new line, so the link counts toward the limit below.
                        additionalText.Text = Settings.TwitterShareText + Environment.NewLine + ViewModel.AffiliateLink;
                        // Enforces a 150-character limit by dropping the last character. Assigning
                        // Text raises TextChanged again, so text pasted past the limit is trimmed
                        // from the end one character per pass; 153 characters takes three passes.
                        additionalText.TextChanged += (sender, args) => {
                            var text = additionalText.Text;
                            if (text.Length > 150) {
                                text = text.Remove(text.Length - 1);
                                additionalText.Text = text;
                            }
                        };
                    } else {
                        // The Facebook post starts from the stored share text only; the link is
                        // shown as a separate label below and passed separately on confirm.
                        additionalText.Text = Settings.FacebookShareText;
                    }

                    outerLayout.Children.Add(additionalText);
                }
               

                // Only Facebook mode shows the affiliate link as a label, since the tweet already
                // carries it inside its editable text.
                if (token != "") {
                    var affiliateLink = new Label {
                        Text = ViewModel.AffiliateLink,
                        VerticalOptions = LayoutOptions.StartAndExpand
                    };

                    if (isIOS) {
                        affiliateLink.FontSize = 14;
                    }

                    outerLayout.Children.Add(affiliateLink);
                }

                var btnConfirm = new Button {
                    Text = buttonText,
                    Style = Styles.StandardButtonStyle,
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    WidthRequest = 75,
                    MinimumWidthRequest = 75
                };

                // Dismisses the popup and clears popUpShowing before awaiting the view model call,
                // so bonus taps are accepted again while the call runs. The branch order matches
                // the one that chose the texts above.
                btnConfirm.Clicked += async (sender, e) => {
                    _PopUpLayout.DismissPopup();
                    popUpShowing = false;

                    if (token != "") {
                        await ViewModel.ExecuteFacebookPost(token, additionalText.Text, ViewModel.AffiliateLink);
                    } else if (isFollow) {
                        await ViewModel.ExecuteTwitterFollow();
                    } else {
                        await ViewModel.ExecuteTwitterShare(additionalText.Text);
                    }
                };

                horizontalLayout.Children.Add(btnConfirm);

                var btnCancel = new Button {
                    Text = "Cancel",
                    Style = Styles.EmptyBackgroundButtonStyle,
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    WidthRequest = 75,
                    MinimumWidthRequest = 75
                };
                // Cancel only closes the popup; no view model call is made.
                btnCancel.Clicked += (sender, e) => {
                    _PopUpLayout.DismissPopup();
                    popUpShowing = false;
                };

                horizontalLayout.Children.Add(btnCancel);

                outerLayout.Children.Add(horizontalLayout);

                // On iOS the content sits in a scroll view, so content taller than the
                // fixed-height frame can be scrolled.
                if (isIOS) {
                    var scrollParent = new ScrollView();
                    scrollParent.Content = outerLayout;
                    frame.Content = scrollParent;
                } else {
                    frame.Content = outerLayout;
                }

                var iDevice = Resolver.Resolve<IDevice>();

                // Divides the pixel width by Scale to get layout units, then takes a quarter of
                // the width left beside the frame as the left offset. For example, 1080 px at
                // scale 3 is 360, minus a 300 frame leaves 60, giving an offset of 15.
                var frameX = (iDevice.Display.Width / iDevice.Display.Scale - frame.WidthRequest) / 4;

                // Android places the frame 150 units from the top; iOS uses 75.
                if (!isIOS) {
                    _PopUpLayout.ShowPopup(
                        frame,
                        Constraint.Constant(frameX),
                        Constraint.Constant(150),
                        null,
                        null
                    );
                } else if (Resolver.Resolve<IDevice>().HardwareVersion.Contains("iPhone SE")) {
                    _PopUpLayout.ShowPopup(
                        frame,
                        Constraint.Constant(frameX),
                        Constraint.Constant(75),
                        null,
                        null
                    );
                } else {
                    _PopUpLayout.ShowPopup(
                        frame,
                        Constraint.Constant(frameX),
                        Constraint.Constant(75),
                        null,
                        null
                    );
                }
                // Set only after ShowPopup returns, so an exception above leaves the flag false.
                popUpShowing = true;

            } catch (Exception e) {
                DialogService.ShowError(Strings.ErrorOccurred);
            }
        }

        public void OnDisappearing (object sender, EventArgs e) {
            GC.Collect();
            GC.Collect(0);
        }

		/// <summary>
		/// The bonus fetch must finish before SetupUserInterface, because the layouts copy points
		/// and bonuses from the view model when they are built.
		/// </summary>
		public async void OnAppearing(object sender, EventArgs e)
		{
            await ViewModel.ExecutableFetchAvailableBonusesCommand();

            SetupUserInterface();
		}

		private void SetUpView()
		{
            // Android shows a transparent title icon and no toolbar item; other platforms get a
            // cog toolbar button that pushes CogActionPage with animation.
            if (Device.OS == TargetPlatform.Android) {
                NavigationPage.SetTitleIcon(this, "transparent.png");
            } else {
                ToolbarItems.Add(new ToolbarItem {
				    Icon = "cog.png",
				    Command = new Command(() => Navigation.PushAsync(new CogActionPage(), true))
			    });
            }
			Title = "Share Us";
			// Sets an empty back-button title for pages pushed on top of this one.
			NavigationPage.SetBackButtonTitle(this, "");
		}

		/// <summary>
		/// Builds the page content at most once per instance. If a popup is already showing on the
		/// first call, the build is skipped but IsNotFirst is still set, so no later call builds
		/// it.
		/// </summary>
		private void SetupUserInterface()
		{
			if (!IsNotFirst)
			{
                if (!popUpShowing) {
                    var outerLayout = new StackLayout { Spacing = 0 };

                    // The rewards summary goes above the bonus list, both inside the shared
                    // rewardsLayout.
                    rewardsLayout.Children.Add(RewardsLayout());
                    rewardsLayout.Children.Add(BonusLayout());

                    outerLayout.Children.Add(rewardsLayout);

                    scroll.Content = outerLayout;

                    _PopUpLayout.Content = scroll;

                    // The popup layout becomes the page root so frames can be shown over the
                    // scrolled content.
                    Content = _PopUpLayout;
                }

                IsNotFirst = true;
			}
		}

		/// <summary>
		/// Builds the header row: a star over the total points on the left, the rewards title and
		/// points text on the right. Values are copied once, so later view model changes do not
		/// show here.
		/// </summary>
		private View RewardsLayout()
		{
			// Outer layout
			var outerLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(20, 40),
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				BackgroundColor = Colours.AlternateBackgroundColour,
				Spacing = 20
			};

			var pointsLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 10

			};

			var imgStar = new Image
			{
				Aspect = Aspect.AspectFit,
				Source = "star.png",
				StyleId = "imgStar"
			};

			var lblPoints = new VELNENIXLabel
			{
				Text = Convert.ToString(ViewModel.TotalPointsAvailable),
				HorizontalTextAlignment = TextAlignment.Center,
				Style = Styles.TitleFontVELNENIXLabelOrange,
				StyleId= "lblPoints"
			};

			pointsLayout.Children.Add (imgStar);
			pointsLayout.Children.Add (lblPoints);

			var titleLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical
			};

			var lblRewards = new VELNENIXLabel
			{
				Text = "MY REWARDS",
				Style = Styles.TitleFontVELNENIXLabel,
                StyleId = "lblRewardsTitle"
			};

			var lblRewardsValue = new Label
			{
				Text = ViewModel.AvailablePointsText,
				Style = Styles.StandardFontLabel,
                StyleId = "lblRewards"
			};

			titleLayout.Children.Add (lblRewards);
			titleLayout.Children.Add (lblRewardsValue);

			outerLayout.Children.Add (pointsLayout);
			outerLayout.Children.Add (titleLayout);

			return outerLayout;
		}

		/// <summary>
		/// Builds the earn-rewards section: a thin separator, a title flanked by two short lines,
		/// then one row per listed bonus or the all-earned message.
		/// </summary>
		private View BonusLayout()
		{
			var mainLayout = new StackLayout { BackgroundColor = Colours.BackgroundColour };
			// A half-unit line separating this section from the rewards header above it.
			mainLayout.Children.Add(new BoxView { Color = Colours.CellSeparatorColour, HeightRequest = 0.5 });

            var bonusListLayout = new StackLayout {
				BackgroundColor = Colours.BackgroundColour, 
				Orientation = StackOrientation.Vertical,
				Padding = new Thickness(20, 40, 20, 20),
				Spacing = 20 
			};

			var titleLayout = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};

			var lineLayout = new StackLayout {
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};
			lineLayout.Children.Add(new BoxView { Color = Colours.AttentionButtonBackgroundColour, HeightRequest = 2 });

			titleLayout.Children.Add(lineLayout);

			titleLayout.Children.Add(new VELNENIXLabel {
                Text = "EARN REWARDS",
                Style = Styles.TitleFontVELNENIXLabel,
                StyleId = "lblTrackingTitle"
			});

			var innerLineLayout = new StackLayout {
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};

			innerLineLayout.Children.Add(new BoxView { Color = Colours.AttentionButtonBackgroundColour, HeightRequest = 2 });
			titleLayout.Children.Add(innerLineLayout);
			bonusListLayout.Children.Add(titleLayout);

			// A null or empty bonus list shows the "all earned" message. A list holding only
			// ReviewShare bonuses shows just the title, with no rows and no message.
			if (ViewModel.AvailableBonuses != null && ViewModel.AvailableBonuses.Count > 0)
			{
				foreach (var bonus in ViewModel.AvailableBonuses)
				{
					// ReviewShare bonuses are not listed here. BonusInnerLayout would return null
					// for them.
					if (bonus.Type != ElmeVik.ApiService.BonusType.ReviewShare)
					{
						bonusListLayout.Children.Add(BonusInnerLayout(bonus));
					}
				}
			}
			else
			{
				var lblNoRewards = new VELNENIXBoldLabel
				{
					HorizontalTextAlignment = TextAlignment.Center,
					Text = "You've earned all your rewards",
					Style = Styles.StandardFontLabelBoldOrange,
                    StyleId = "lblEarned"
				};

                bonusListLayout.Children.Add(lblNoRewards);
            }

            mainLayout.Children.Add(bonusListLayout);
            return mainLayout;
		}

		/// <summary>
		/// Builds one tappable row for a bonus, and each supported type wires a tap to ApplyBonus
		/// with that type. Any other type, including ReviewShare, returns null, which is why
		/// BonusLayout filters ReviewShare out before calling. A zero-point Facebook share, Twitter
		/// follow or Twitter share uses the no-points text and leaves out the number and PTS label.
		/// </summary>
		private View BonusInnerLayout(ElmeVik.ApiService.Bonus bonus)
		{
			var titleLayout = new StackLayout { 
				Orientation = StackOrientation.Vertical, 
				VerticalOptions = LayoutOptions.FillAndExpand, 
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 10
			};

			var ptsLayout = new StackLayout { 
				Orientation = StackOrientation.Horizontal, 
				HorizontalOptions = LayoutOptions.CenterAndExpand, 
				VerticalOptions = LayoutOptions.FillAndExpand,
				Spacing = 10 
			};

			var innerPtsLayout = new StackLayout { 
				Orientation = StackOrientation.Horizontal, 
				VerticalOptions = LayoutOptions.EndAndExpand,
				Spacing = 0
			};

			// Created fresh on each call and used by whichever case runs, so no two rows share
			// this label.
			var lblPoints = new VELNENIXLabel {
				Text = "PTS",
				Style = Styles.TitleFontVELNENIXLabelBlue,
				VerticalTextAlignment = TextAlignment.End
			};

			var mainLayout = new StackLayout {
				Spacing = 0
			};

			var innerLayout = new StackLayout {
				Padding = new Thickness(0,0,0,10)
			};

			var lineInnerLayout = new StackLayout {
				Padding = new Thickness(20, 0, 20, 0)
			};

			lineInnerLayout.Children.Add(new BoxView { Color = Colours.CellSeparatorColour, HeightRequest = 1 });

			// Child order sets the row layout: the bonus text, then icon and points, then the
			// empty mainLayout, then the padded separator.
			titleLayout.Children.Add(innerLayout);
			titleLayout.Children.Add(ptsLayout);
            titleLayout.Children.Add(mainLayout);
            titleLayout.Children.Add(lineInnerLayout);

			switch (bonus.Type)
			{
				case ElmeVik.ApiService.BonusType.FacebookShare:

					var lblFacebookShare = new VELNENIXBoldLabel
					{
						Text = Strings.FacebookShare,
						Style = Styles.StandardFontLabelBoldOrange,
						HorizontalOptions = LayoutOptions.CenterAndExpand,
						VerticalOptions = LayoutOptions.CenterAndExpand,
                        StyleId = "lblFacebookShare"
					};

					if (bonus.Points == 0)
                        lblFacebookShare.Text = Strings.FacebookShareNoPoints;

					var imgFacebookShare = new Image
					{
						Aspect = Aspect.AspectFit,
						Source = "facebook.png",
                        StyleId = "imgFacebookShare"
					};

					if (isIOS)
						imgFacebookShare.VerticalOptions = LayoutOptions.Start;

					var lblFacebookShareValue = new VELNENIXLabel
					{
						Text = bonus.Points.ToString(),
						Style = Styles.TitleFontVELNENIXLabelBlue,
						VerticalTextAlignment = TextAlignment.End,
                        StyleId = "lblFBShare"
					};

					ptsLayout.Children.Add(imgFacebookShare);
					if (bonus.Points != 0) {
                        innerPtsLayout.Children.Add(lblFacebookShareValue);
                        innerPtsLayout.Children.Add(lblPoints);
					}
                    ptsLayout.Children.Add(innerPtsLayout);

					innerLayout.Children.Add(lblFacebookShare);

					// The recognizer sits on the whole row, so tapping the text, icon or points
					// all start the Facebook share flow.
					var tapGestureRecognizerFacebookShare = new TapGestureRecognizer();
                    tapGestureRecognizerFacebookShare.Tapped += async (sender, e) => 
                        await ApplyBonus(ElmeVik.ApiService.BonusType.FacebookShare);
					titleLayout.GestureRecognizers.Add(tapGestureRecognizerFacebookShare);

					return titleLayout;

				// Unlike the other cases, a Facebook like has no zero-point variant: its points
				// value and PTS label are always shown.
				case ElmeVik.ApiService.BonusType.FacebookLike:

					var lblFacebookLike = new VELNENIXBoldLabel
					{
						Text = Strings.FacebookLike,
						Style = Styles.StandardFontLabelBoldOrange,
						HorizontalOptions = LayoutOptions.CenterAndExpand,
						VerticalOptions = LayoutOptions.CenterAndExpand,
                        StyleId = "lblFacebookLike"
					};

					var imgFacebookLike = new Image
					{
						Aspect = Aspect.AspectFit,
						Source = "facebook.png",
                        StyleId = "imgFacebookLike"
					};

					if (isIOS)
						imgFacebookLike.VerticalOptions = LayoutOptions.Start;

					var lblFacebookLikeValue = new VELNENIXLabel
					{
						Text = bonus.Points.ToString(),
						Style = Styles.TitleFontVELNENIXLabelBlue,
						VerticalTextAlignment = TextAlignment.End,
                        StyleId = "lblFacebookLike"
					};

					ptsLayout.Children.Add(imgFacebookLike);
					innerPtsLayout.Children.Add(lblFacebookLikeValue);
					innerPtsLayout.Children.Add(lblPoints);
					ptsLayout.Children.Add(innerPtsLayout);

					innerLayout.Children.Add(lblFacebookLike);

					var tapGestureRecognizerFacebook = new TapGestureRecognizer();
                    tapGestureRecognizerFacebook.Tapped += async (sender, e) => 
                        await ApplyBonus(ElmeVik.ApiService.BonusType.FacebookLike);
					titleLayout.GestureRecognizers.Add(tapGestureRecognizerFacebook);

                    return titleLayout;

				case ElmeVik.ApiService.BonusType.TwitterFollow:

					var lblTwitterFollow = new VELNENIXBoldLabel
					{
						Text = Strings.TwitterFollow,
						Style = Styles.StandardFontLabelBoldOrange,
						HorizontalOptions = LayoutOptions.CenterAndExpand,
						VerticalOptions = LayoutOptions.CenterAndExpand,
                        StyleId = "lblTwitterFollow"
					};

					if (bonus.Points == 0)
                        lblTwitterFollow.Text = Strings.TwitterFollowNoPoints;

					var imgTwitterFollow = new Image
					{
						Aspect = Aspect.AspectFit,
						Source = "twitter.png",
                        StyleId = "imgTwitterFollow"
					};

					if (isIOS)
						imgTwitterFollow.VerticalOptions = LayoutOptions.Start;

					var lblTwitterFollowValue = new VELNENIXLabel
					{
						Text = bonus.Points.ToString(),
						Style = Styles.TitleFontVELNENIXLabelBlue,
						VerticalTextAlignment = TextAlignment.End,
                        StyleId = "lblTwitterFollowPts"
					};

					ptsLayout.Children.Add(imgTwitterFollow);
					if (bonus.Points != 0) {
                        innerPtsLayout.Children.Add(lblTwitterFollowValue);
                        innerPtsLayout.Children.Add(lblPoints);
					}

                    ptsLayout.Children.Add(innerPtsLayout);

					innerLayout.Children.Add(lblTwitterFollow);

                    var tapGestureRecognizerTwitterFollow = new TapGestureRecognizer();
                    tapGestureRecognizerTwitterFollow.Tapped += async (sender, e) =>
                        await ApplyBonus(ElmeVik.ApiService.BonusType.TwitterFollow);
					titleLayout.GestureRecognizers.Add(tapGestureRecognizerTwitterFollow);

                    return titleLayout;

				case ElmeVik.ApiService.BonusType.TwitterShare:

					var lblTwitterShare = new VELNENIXBoldLabel
					{
						Text = Strings.TwitterShare,
						Style = Styles.StandardFontLabelBoldOrange,
						HorizontalOptions = LayoutOptions.CenterAndExpand,
						VerticalOptions = LayoutOptions.CenterAndExpand,
                        StyleId = "lblTwitterShare"
					};

					if (bonus.Points == 0)
                        lblTwitterShare.Text = Strings.TwitterShareNoPoints;

					var imgTwitterShare = new Image
					{
						Aspect = Aspect.AspectFit,
						Source = "twitter.png",
                        StyleId = "imgTwitterShare"
					};

					if (isIOS)
						imgTwitterShare.VerticalOptions = LayoutOptions.Start;

					var lblTwitterShareValue = new VELNENIXLabel
					{
						Text = bonus.Points.ToString(),
						Style = Styles.TitleFontVELNENIXLabelBlue,
						VerticalTextAlignment = TextAlignment.End,
                        StyleId = "lblTwitterShare"
					};

					ptsLayout.Children.Add(imgTwitterShare);
					if (bonus.Points != 0) {
                        innerPtsLayout.Children.Add(lblTwitterShareValue);
                        innerPtsLayout.Children.Add(lblPoints);
					}
                    ptsLayout.Children.Add(innerPtsLayout);

					innerLayout.Children.Add(lblTwitterShare);

					var tapGestureRecognizerTwitterShare = new TapGestureRecognizer();
                    tapGestureRecognizerTwitterShare.Tapped += async (sender, e) => 
                        await ApplyBonus(ElmeVik.ApiService.BonusType.TwitterShare);
					
					titleLayout.GestureRecognizers.Add(tapGestureRecognizerTwitterShare);

                    return titleLayout;

				// ReviewShare and any other type get no row.
				default:

					return null;
			}
		}

		/// <summary>
		/// Runs the flow for a tapped bonus and does nothing while a popup is showing. The Facebook
		/// and Twitter branches follow the same steps. Each checks the in-memory account and the
		/// stored credentials and logs the user in if either is missing. It then reads the
		/// resulting status to show a popup, report an error or clear the saved account. Any other
		/// type falls through with no effect.
		/// </summary>
		private async Task ApplyBonus(ElmeVik.ApiService.BonusType bonusType)
		{
            if (!popUpShowing) {
                if (bonusType == ElmeVik.ApiService.BonusType.FacebookLike || bonusType == ElmeVik.ApiService.BonusType.FacebookShare)
                {
                    // The stored-credential keys include the user's email, so credentials are
                    // looked up per user.
                    var hasFacebookCredentials = DependencyService.Get<IAccount>().FindCredentials("VELNENIX-Facebook" + Settings.UserEmail);

                    // Login is needed when there is no account in memory or no stored credential
                    // for this user; either one missing sends the user to LoginPage.
                    if (App.FacebookAccount == null || !hasFacebookCredentials)
                    {
                        await Navigation.PushAsync(new LoginPage());

                        // Polls every 25 ms until the login page has produced an account whose
                        // status is no longer processing. There is no timeout, so this waits as
                        // long as the account stays null or processing.
                        while (App.FacebookAccount == null || App.FacebookAccount.Status == "processing")
                        {
                            await Task.Delay(25);
                        }

                        // On Android the login page is always popped here; on iOS only when the
                        // status is success existing.
                        if (!isIOS || App.FacebookAccount.Status == "success existing") {
                            await Navigation.PopAsync();
                        }
                    }

                    // Reached with or without a login. Both user cancelled and error clear the
                    // saved account so the next tap starts a fresh login; error also shows a
                    // message. Any other status opens the post popup with the account's access
                    // token.
                    if (App.FacebookAccount.Status != "user cancelled") {
                        if (App.FacebookAccount.Status != "error") {
                            await ShowPopUp(App.FacebookAccount.AccessToken, false);
                        } else {
                            DialogService.ShowError(Strings.ErrorOccurred);
                            App.Instance.SaveFacebookAccount(null);
                        }
                    } else {
                        App.Instance.SaveFacebookAccount(null);
                    }

                }
                else if (bonusType == ElmeVik.ApiService.BonusType.TwitterFollow || bonusType == ElmeVik.ApiService.BonusType.TwitterShare)
                {
                    // Same per-user credential lookup as the Facebook branch, under a Twitter key.
                    var hasTwitterCredentials = DependencyService.Get<IAccount>().FindCredentials("VELNENIX-Twitter" + Settings.UserEmail);

                    if (App.TwitterAccount == null || !hasTwitterCredentials)
                    {
						await Navigation.PushAsync(new TwitterLoginPage());

						// Same 25 ms polling with no timeout, waiting on the Twitter account
						// instead.
						while (App.TwitterAccount == null || App.TwitterAccount.Status == "processing")
						{
							await Task.Delay(25);
						}

						if (!isIOS || App.TwitterAccount.Status == "success existing") {
                            await Navigation.PopAsync();
                        }
                    }

					if (App.TwitterAccount.Status != "user cancelled") {
                        if (App.TwitterAccount.Status != "error") {
                            // Twitter popups get an empty token, which puts ShowPopUp in a Twitter
                            // mode; the isFollow argument then picks follow or tweet.
                            if (bonusType == ElmeVik.ApiService.BonusType.TwitterFollow)
                            {
                                await ShowPopUp("", true);
                            }
                            else if (bonusType == ElmeVik.ApiService.BonusType.TwitterShare)
                            {
                                await ShowPopUp("", false);
                            }
                        } else {
                            DialogService.ShowError(Strings.ErrorOccurred);
                            App.Instance.SaveTwitterAccount(null);
                        }
					} else {
                        // A cancelled Twitter login clears the saved account without showing an
                        // error.
                        App.Instance.SaveTwitterAccount(null);
                    }

                }
            }

		}
	}
}
