/*
 * Shows the user's current orders as a swipeable carousel or, when there are none, one page with
 * an animated sky banner, the reward points total and a list of social bonuses to tap. The
 * constructor shows a placeholder page and registers the callback for the Facebook login result.
 * OnAppearing fetches orders through the view model and rebuilds the children in
 * SetupUserInterface, but only on the first showing or when Keys.CallToActionAffected is set.
 * Tapping a bonus runs ApplyBonus, which waits for a login page and then calls ShowPopUp to draw
 * an editable post inside the shared _PopUpLayout. OnCurrentPageChanged stores the order being
 * viewed in Settings.OrderRef so that the next rebuild can select it again.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using ElmeVik;
using ElmeVik.ApiService;
using Acr.UserDialogs;
using XLabs.Platform.Device;
using XLabs.Ioc;
using Xamarin;

namespace VELNENIX
{
    public partial class HomePage : CarouselPage
    {
        /// <summary>
        /// Device.OnPlatform takes the iOS, Android and Windows Phone values in that order, so this
        /// is true only on iOS; it sets popup sizes and the pop rule after login.
        /// </summary>
        bool isIOS = Device.OnPlatform(true, false, false);
        /// <summary>
        /// Stays true until the first rebuild in OnAppearing succeeds. OnCurrentPageChanged ignores
        /// page changes while it is true, so the pages added during that first build don't
        /// overwrite the saved order reference.
        /// </summary>
        public bool IsFirst = true;
        bool fbInstalled = true;
        /// <summary>
        /// Casts the context set in the constructor; it would yield null if BindingContext were
        /// replaced with another type.
        /// </summary>
        HomeViewModel ViewModel { get { return BindingContext as HomeViewModel; } }
        /// <summary>
        /// One popup host for the whole page. SetupNoOrdersUI makes it the content of the no-orders
        /// page, so popups from ShowPopUp appear over that page, which is the only page holding
        /// bonus rows.
        /// </summary>
        VELNENIXPopupLayout _PopUpLayout = new VELNENIXPopupLayout();
        /// <summary>
        /// Set after a popup is shown and cleared by either of its buttons. ApplyBonus does nothing
        /// while it is true, so taps on other bonus rows are ignored while a popup is open.
        /// </summary>
        bool popUpShowing = false;
        /// <summary>
        /// The plane and the four clouds are created once and added to a new RelativeLayout on each
        /// no-orders rebuild, so animation state carries over between rebuilds.
        /// </summary>
        Image frontImage;
        Image rearImage;
        Image rearImage2;
        Image rearImage3;
        Image rearImage4;
        /// <summary>
        /// Loop condition for both cloud animation loops; they keep cycling while it stays true.
        /// </summary>
        bool permanentRun = true;
        public HomePage()
        {
            frontImage = new Image() { Source = "plane.png" };
            // The clouds start hidden, and the loops move each one to X=400 before showing it, so
            // no cloud flashes at the origin.
            rearImage = new Image() { Source = "cloud1.png", IsVisible = false };
            rearImage2 = new Image() { Source = "cloud2.png", IsVisible = false };
            rearImage3 = new Image() { Source = "cloud1.png", IsVisible = false };
            rearImage4 = new Image() { Source = "cloud2.png", IsVisible = false };
            // Set before InitializeComponent so the ViewModel property, and any bindings made
            // there, see the view model from the start.
            BindingContext = new HomeViewModel();
            InitializeComponent();
            // The same icon is set again on iOS, and on Android it is replaced by transparent.png.
            NavigationPage.SetTitleIcon(this, "logo.png");
            if (Device.OS == TargetPlatform.iOS)
            {
                NavigationPage.SetTitleIcon(this, "logo.png");
                // Settings.OpenSite is a one-shot request: it is cleared before the browser opens,
                // so a later construction won't open the site again unless something sets it. An
                // empty Settings.Website falls back to the fixed address.
                if (Settings.OpenSite)
                {
					Settings.OpenSite = false;
			        if (Settings.Website != string.Empty)
					{
                        Device.OpenUri(new System.Uri(Settings.Website));
					}
					else 
					{
						Device.OpenUri(new System.Uri("https://www.elmevik.com/"));
					}
                }
            }
            else
            {
                NavigationPage.SetTitleIcon(this, "transparent.png");
            }
            NavigationPage.SetHasBackButton(this, false);
			// Placeholder so the carousel has a page while orders load; SetupUserInterface clears
			// it.
			Children.Add(SetupBlankScreen());
            // The pool thread only assigns the callback. The callback itself runs whenever the
            // login flow calls App.PostSuccessFacebookAction with a token.
            Task.Run(async delegate
            {
                App.PostSuccessFacebookAction = async token => 
                {
                    // "cancelled" is a marker token. Any other value opens the share popup, and
                    // because the token is not empty ShowPopUp builds the Facebook post variant.
                    if (token != "cancelled")
                    {
                        await ShowPopUp(token, false);   
                    }
                    else
                    {
                        // After a cancel, Android pops the login page. Other platforms record that
                        // Facebook is missing and show an error.
                        if (Device.OS == TargetPlatform.Android)
						{
							await Navigation.PopAsync();
						}
						else
						{
							fbInstalled = false;
							DialogService.ShowError(Strings.FacebookNotInstalled);
						}
                    }
                };
            }
            );
        }

        /// <summary>
        /// Has an event-handler signature rather than overriding Page.OnAppearing. Because it is
        /// async void, the try block is what stops a failed fetch or rebuild from escaping. On
        /// failure the generic error shows and neither flag is reset, so the next appearance tries
        /// again.
        /// </summary>
        public async void OnAppearing(object sender, EventArgs e)
        {
            try
            {
                // Rebuilds only on the first showing or when another screen has flagged
                // Keys.CallToActionAffected; otherwise returning to the page keeps the pages
                // already built.
                if (Keys.CallToActionAffected || IsFirst)
                {
                    // Orders must be fetched before the rebuild, which reads
                    // ViewModel.CurrentOrders.
                    await ViewModel.ExecuteFetchCurrentOrdersCommand();
                    await SetupUserInterface();
                    IsFirst = false;
                    Keys.CallToActionAffected = false;
                };
            }
            catch (Exception)
            {
                DialogService.ShowError(Strings.ErrorOccurred);
            }
        }

        /// <summary>
        /// Forces a full collection and then a generation-0 one each time the page is hidden.
        /// </summary>
        public void OnDisappearing(object sender, EventArgs e)
        {
            GC.Collect();
            GC.Collect(0);
        }

        /// <summary>
        /// The title depends on the platform. Clearing Children removes the placeholder or the
        /// previous pages before one page per order, or a single no-orders page, is added.
        /// </summary>
        public async Task SetupUserInterface()
        {
            if (Device.OS == TargetPlatform.iOS)
            {
                Title = "My Bags";
            }
            else
            {
                Title = "Send My Bags";
            }
            this.Children.Clear();

            if (ViewModel.CurrentOrders != null)
            {
                if (ViewModel.CurrentOrders.Count > 0)
                {
                    int i = 1;
                    // A list snapshot keeps the page order and the FindIndex result below in step
                    // with Children.
                    List<JourneyDetail> journeys = ViewModel.CurrentOrders.ToList();
                    foreach (var journey in journeys)
                    {
                        // Each page gets its 1-based position and the total, for example three
                        // orders give (1,3), (2,3) and (3,3).
                        Children.Add(new HomeDetailPage(journey, i, journeys.Count));
                        ++i;
                    }
                    // On Android a rebuild with orders resets the home popup flag, which
                    // re-enables order tracking in OnCurrentPageChanged.
                    if (Device.OS == TargetPlatform.Android && Settings.HomePopUpShown)
                    {
                        Settings.HomePopUpShown = false;
                    }
                    // Selects the saved order again. Pages were added in list order after Children
                    // was cleared, so the list index is also the child index: a match on the third
                    // journey gives 2 and selects Children[2]. With no match (-1), the carousel
                    // keeps its default page.
                    if (Settings.OrderRef != null)
                    {
                        int itemToSelect = journeys.FindIndex(j => j.OrderReference == Settings.OrderRef);
                        if (itemToSelect != -1)
                        {
                            CurrentPage = Children[itemToSelect];
                        }
                    }
                }
                else
                {
                    // A null list and an empty list both end up on the no-orders page.
                    await GetNoOrdersData();
                    Children.Add(SetupNoOrdersUI());
                }
            }
            else
            {
                await GetNoOrdersData();
                Children.Add(SetupNoOrdersUI());
            }
        }

        /// <summary>
        /// Fetches the account only when it is missing, but always refetches bonuses. This must
        /// finish before SetupNoOrdersUI reads TotalPointsAvailable, AvailablePointsText and
        /// AvailableBonuses.
        /// </summary>
        private async Task GetNoOrdersData()
        {
            if (ViewModel.Account == null)
            {
				await ViewModel.ExecutableFetchAccountCommand();
            }
            await ViewModel.ExecutableFetchAvailableBonusesCommand();
        }

        /// <summary>
        /// Fire-and-forget loop. Each cycle puts cloud1 at (400,5) and slides it to -100 over 8000
        /// ms, waits 2 s, does the same for the other image at Y=70, then waits 6 s. The 2 + 6 s
        /// cycle matches the 8 s slide, so each cloud is reset just as its slide ends. TranslateTo
        /// is not awaited, so only the delays set the pace.
        /// </summary>
        private async void LoadPlaneRearLayer()
        {
            while (permanentRun)
            {
                rearImage.TranslationX = 400;
                rearImage.TranslationY = 5;
                rearImage.IsVisible = true;
                rearImage.TranslateTo(-100, 5, 8000, Easing.Linear);
                await Task.Delay(2000);
                rearImage3.TranslationX = 400;
                rearImage3.TranslationY = 70;
                rearImage3.IsVisible = true;
                rearImage3.TranslateTo(-100, 70, 8000, Easing.Linear);
                await Task.Delay(6000);
            }
        } 
        
        /// <summary>
        /// Same pattern as the rear layer, with 5000 ms slides and a 2 + 3 s cycle. The 500-unit
        /// trip therefore runs at 100 units a second here against 62.5 in the rear layer, so these
        /// clouds move faster.
        /// </summary>
        private async void LoadPlaneMiddleLayer()
        {
            while (permanentRun)
            {
                rearImage2.TranslationX = 400;
                rearImage2.TranslationY = 100;
                rearImage2.IsVisible = true;
                rearImage2.TranslateTo(-100, 100, 5000, Easing.Linear);
                await Task.Delay(2000);
                rearImage4.TranslationX = 400;
                rearImage4.TranslationY = 35;
                rearImage4.IsVisible = true;
                rearImage4.TranslateTo(-100, 35, 5000, Easing.Linear);
                await Task.Delay(3000);
            }
        }

        /// <summary>
        /// Builds a scrollable page with the sky banner, a no-orders title, the points summary and
        /// one row per bonus, all hosted in _PopUpLayout. It also starts the cloud loops.
        /// </summary>
        private ContentPage SetupNoOrdersUI()
        {
            var noOrdersPage = new ContentPage();

            var sv = new ScrollView();
            var stackLayoutMain = new StackLayout
            {
                BackgroundColor = Colours.BackgroundColour,
                Spacing = 0,
                Padding = 0
            };

            // The banner is fixed at 150 high. Children are drawn in the order they are added: the
            // sky, the four clouds, the plane and then the foreground on top.
            var relativeLayout = new RelativeLayout() { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions= LayoutOptions.StartAndExpand, HeightRequest = 150, MinimumHeightRequest = 150 };
            var bgImage = new Image() { Source = "sky.png", Aspect = Aspect.Fill };
            // The width and height constraints make the sky container fill the whole banner.
            relativeLayout.Children.Add(
                new AspectRatioContainer
                {
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Content = bgImage,
                    AspectRatio = 0.5d
                },
                Constraint.Constant(0), //x
                Constraint.Constant(0), //y
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; }));
            // Clouds are anchored at (0,0); the loops place them on screen through TranslationX
            // and TranslationY.
            relativeLayout.Children.Add(rearImage,
                Constraint.Constant(0),
                Constraint.Constant(0));
            relativeLayout.Children.Add(rearImage2,
                Constraint.Constant(0),
                Constraint.Constant(0));
            relativeLayout.Children.Add(rearImage3,
                Constraint.Constant(0),
                Constraint.Constant(0));
            relativeLayout.Children.Add(rearImage4,
                Constraint.Constant(0),
                Constraint.Constant(0));
            if (Device.OS == TargetPlatform.Android)
            {
                relativeLayout.Children.Add(frontImage,
                Constraint.Constant(20),
                Constraint.Constant(0));
            }
            else
            {
                // On iOS the plane is centred using the screen width in points, which is pixels
                // divided by scale. For example, 750 px at scale 2 gives 375, minus 320 gives 55,
                // and half of that puts the plane at x=27.5.
                var device = Resolver.Resolve<IDevice>();
                double screenWidth = (device.Display.Width / device.Display.Scale) - 320;
                relativeLayout.Children.Add(frontImage,
                Constraint.Constant(screenWidth / 2),
                Constraint.Constant(0));
            }
            relativeLayout.Children.Add(
                new AspectRatioContainer
                {
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Content = new Image() { Source = "foreground.png", Aspect = Aspect.Fill },
                    AspectRatio = 0.5d
                },
                Constraint.Constant(0), //x
                Constraint.Constant(0), //y
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; }));

            var noOrders = new VELNENIXLabel
            {
                Text = Strings.NoCurrentOrders,
                HorizontalTextAlignment = TextAlignment.Center
            };
            noOrders.StyleId = "lblNoOrders";
            noOrders.Style = Styles.TitleFontVELNENIXLabel;
			var noOrdersLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Padding = new Thickness(20,50,20,50)
			};
			noOrdersLayout.Children.Add(noOrders);

            var statusLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(20, 20, 20, 30),
                BackgroundColor = Colours.AlternateBackgroundColour                
            };
            var starLayout = new StackLayout {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 10
            };
            var image = new Image
            {
                Source = "star.png",
                Aspect = Aspect.AspectFit
            };
            image.StyleId = "imgStar";
            // Shows the total available points as plain text.
            var rewards = new VELNENIXLabel
            {
                Text = Convert.ToString(ViewModel.TotalPointsAvailable),
                HorizontalTextAlignment = TextAlignment.Center
            };
            rewards.Style = Styles.TitleFontVELNENIXLabelOrange;
            rewards.StyleId = "lblPoints";
            var rewardsLayout = new StackLayout { Orientation = StackOrientation.Vertical };
            var myRewards = new VELNENIXLabel { Text = "MY REWARDS" };
            myRewards.Style = Styles.TitleFontVELNENIXLabel;
            myRewards.StyleId = "lblRewardsTitle";
            var pointsAvailableText = new Label { Text = ViewModel.AvailablePointsText };
            pointsAvailableText.Style = Styles.StandardFontLabel;
            pointsAvailableText.StyleId = "lblRewards";
            starLayout.Children.Add(image);
            starLayout.Children.Add(rewards);
            rewardsLayout.Children.Add(myRewards);
            rewardsLayout.Children.Add(pointsAvailableText);
            statusLayout.Children.Add(starLayout);
			statusLayout.Children.Add(rewardsLayout);
            statusLayout.Spacing = 20;
            var bonusLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(20, 20, 20, 20),
                BackgroundColor = Colours.BackgroundColour,
                Spacing = 20
            };
            // Builds the "EARN REWARDS" heading between two 2-high coloured bars, each wrapped in
            // a centred stack.
            var earnRewardsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions=LayoutOptions.Center
            };
            var leftLine = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            leftLine.Children.Add(new BoxView { Color = Colours.AttentionButtonBackgroundColour, HeightRequest = 2 });
            earnRewardsLayout.Children.Add(leftLine);
            var rewardsTrackingTitle = new VELNENIXLabel { Text = "EARN REWARDS"};
            rewardsTrackingTitle.StyleId = "lblTrackingTitle";
            rewardsTrackingTitle.Style = Styles.TitleFontVELNENIXLabel;

            earnRewardsLayout.Children.Add(rewardsTrackingTitle);
            var rightLine = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            rightLine.Children.Add(new BoxView { Color = Colours.AttentionButtonBackgroundColour, HeightRequest = 2 });
            earnRewardsLayout.Children.Add(rightLine);
            bonusLayout.Children.Add(earnRewardsLayout);
            // A null or empty list shows the all-earned label. A list holding only ReviewShare
            // bonuses shows neither bonus rows nor that label.
            if (ViewModel.AvailableBonuses != null && ViewModel.AvailableBonuses.Count > 0)
            {
                
                foreach (var bonus in ViewModel.AvailableBonuses)
                {
                    // ReviewShare is skipped because BonusInnerLayout has no case for it and would
                    // return null.
                    if (bonus.Type != BonusType.ReviewShare)
                    {
                        bonusLayout.Children.Add(BonusInnerLayout(bonus));
                    }
                }
            }
            else
            {
				var allEarnedLabel = new VELNENIXBoldLabel
				{
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = "You've earned all your rewards",
                    Style = Styles.StandardFontLabelBoldOrange,
                    StyleId = "lblEarned"
				};
                bonusLayout.Children.Add(allEarnedLabel);
            }

            stackLayoutMain.Children.Add(relativeLayout);
            stackLayoutMain.Children.Add(noOrdersLayout);
            stackLayoutMain.Children.Add(new BoxView { HeightRequest = 0.5, Color = Colours.CellSeparatorColour });
            stackLayoutMain.Children.Add(statusLayout);
            stackLayoutMain.Children.Add(new BoxView { HeightRequest = 0.5, Color = Colours.CellSeparatorColour });
            stackLayoutMain.Children.Add(bonusLayout);

            // Nesting the scroll view inside the popup host lets a popup overlay the scrolled
            // content. Each rebuild moves the host to the new page.
            sv.Content = stackLayoutMain;
            _PopUpLayout.Content = sv;

            noOrdersPage.Content = _PopUpLayout;

            // The clouds are sized here as 80 by 40.
            rearImage.WidthRequest = 80d;
            rearImage2.WidthRequest = 80d;
            rearImage3.WidthRequest = 80d;
            rearImage4.WidthRequest = 80d;
            rearImage.HeightRequest = 40d;
            rearImage2.HeightRequest = 40d;
            rearImage3.HeightRequest = 40d;
            rearImage4.HeightRequest = 40d;
            // Both loops return at their first await, so they run in the background while the page
            // is returned.
            LoadPlaneRearLayer();
            LoadPlaneMiddleLayer();
            return noOrdersPage;
        }

        /// <summary>
        /// Picks one of three variants. A non-empty token gives the Facebook post and takes
        /// precedence over isFollow. An empty token with isFollow false gives a tweet. An empty
        /// token with isFollow true gives a follow confirmation with a shorter 180-high frame and
        /// no editor. The frame is 300 wide, or 260 on iOS.
        /// </summary>
        private async System.Threading.Tasks.Task ShowPopUp(string token, bool isFollow)
        {
            var popUpFrame = new Frame
			{
                WidthRequest = 300,
                HeightRequest = 220,
                OutlineColor = Xamarin.Forms.Color.Blue,
                BackgroundColor = Colours.FormBackgroundColour
            };
            if (isIOS)
			{
				popUpFrame.WidthRequest = 260;
			}
			var popUpLayout = new StackLayout() {VerticalOptions=LayoutOptions.FillAndExpand};
            StackLayout buttonLayout = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand };
            string labelText = "";
            string editText = "";
            string buttonText = "";
            if (token != "")
            {
                labelText = "Post to your wall";
                editText = "Change/edit your post:";
                buttonText = "Share";
            } 
            else if (!isFollow)
            {
                labelText = "Tweet about ElmeVik";
                editText = "Change/edit your tweet:";
                buttonText = "Tweet";
            }
            else {
                labelText = "Follow ElmeVik";
                editText = "Hit Confirm to follow ElmeVik";
                buttonText = "Confirm";
                popUpFrame.HeightRequest = 180;
            }
            popUpLayout.Children.Add(new Label
			{
				Text = labelText,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Style = Styles.TitleFontLabel
			});
            popUpLayout.Children.Add(new Label { Text = editText });
            
            var additionalText = new VELNENIXShareEditor { HeightRequest = 80, Style = Styles.StandardVELNENIXEntryStyle };
            
            if (!isFollow)
            {
                if (token == "")
                {
                    // The tweet text is the share text, a newline and the affiliate link, all
                    // editable. Past 150 characters the handler drops the last character. Setting
                    // Text raises TextChanged again, so a paste that reaches 160 recurses ten
                    // times down to 150. The character dropped is always the last one, wherever
                    // the user typed.
                    additionalText.Text = Settings.TwitterShareText + Environment.NewLine + ViewModel.AffiliateLink;
                    additionalText.TextChanged +=
                        delegate (object sender, TextChangedEventArgs args)
                    {
                        string text = additionalText.Text;
                        if (text.Length > 150)
                        {
                            text = text.Remove(text.Length - 1);
                            additionalText.Text = text;
                        }
                    };
                }
                else {
                    // The Facebook post starts with its own share text; the link is passed
                    // separately when posting.
                    additionalText.Text = Settings.FacebookShareText;
                }
                popUpLayout.Children.Add(additionalText);
            }
            // Only the Facebook variant shows the link as a label, because it is not part of the
            // editable text.
            if (token != "")
            {
                var urlLabel = new Label { Text = ViewModel.AffiliateLink, VerticalOptions = LayoutOptions.StartAndExpand };
                if (isIOS)
                {
					urlLabel.FontSize = 14;
                }
				popUpLayout.Children.Add(urlLabel);
			}
            var doneButton = new Button { Text = buttonText };
            doneButton.Style = Styles.StandardButtonStyle;
            doneButton.VerticalOptions = LayoutOptions.EndAndExpand;
            doneButton.WidthRequest = 75;
            doneButton.MinimumWidthRequest = 75;
            // The popup is dismissed and the flag cleared before the post is awaited, so the popup
            // closes at once. The branches match the variant choice above, and the editor text is
            // read at tap time, so the user's edits are sent. Follow ignores the editor.
            doneButton.Clicked += 
                async delegate
                {
                    _PopUpLayout.DismissPopup();
                    popUpShowing = false;
                    if (token != "")
                    {
                        await ViewModel.ExecuteFacebookPost(token, additionalText.Text, ViewModel.AffiliateLink);
                    } 
                    else if (isFollow){
                        await ViewModel.ExecuteTwitterFollow();
                    }
                    else {
                        await ViewModel.ExecuteTwitterShare(additionalText.Text);
                    }

                };
            buttonLayout.Children.Add(doneButton);
            var cancelButton = new Button { Text = "Cancel" };
            cancelButton.Style = Styles.EmptyBackgroundButtonStyle;
            cancelButton.VerticalOptions = LayoutOptions.EndAndExpand;
            cancelButton.WidthRequest = 75;
            cancelButton.MinimumWidthRequest = 75;
            // Cancel only closes the popup and clears the flag; nothing is posted.
            cancelButton.Clicked += 
                delegate
                {
                    _PopUpLayout.DismissPopup();
                    popUpShowing = false;
                };
            buttonLayout.Children.Add(cancelButton);
            popUpLayout.Children.Add(buttonLayout);
            // On iOS the content is wrapped in a scroll view.
            if (isIOS) 
            {
                var sv = new ScrollView();
                sv.Content = popUpLayout;
                popUpFrame.Content = sv;
			}
			else 
			{
				popUpFrame.Content = popUpLayout;
			}

            // The left offset is a quarter of the spare width in points, not half. For example,
            // 1080 px at scale 3 gives 360, minus the 300 frame gives 60, so x is 15. The top is
            // 150 on Android and 75 on iOS.
            var device = Resolver.Resolve<IDevice>();
            double screenWidth = (device.Display.Width / device.Display.Scale) - popUpFrame.WidthRequest;
            double widthOffset = screenWidth / 4;
            if (!isIOS)
            {
                _PopUpLayout.ShowPopup(popUpFrame,
                    Constraint.Constant(widthOffset),
                    Constraint.Constant(150));
            }
			else {
				_PopUpLayout.ShowPopup(popUpFrame,
                    Constraint.Constant(widthOffset),
                    Constraint.Constant(75));
			}
            popUpShowing = true;
        }

        /// <summary>
        /// Builds one tappable row per bonus. Any type not handled in the switch returns null, so
        /// the caller has to filter those types out; ReviewShare is the one it skips.
        /// </summary>
        private View BonusInnerLayout(Bonus bonus)
        {
            // Each row stacks a text area, an icon row with a points group, an empty innerBox and
            // a separator inset by 20 on each side.
            var innerLayout = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 10 };
            innerLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            innerLayout.HorizontalOptions = LayoutOptions.FillAndExpand;

            var socialLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 10 };
            socialLayout.HorizontalOptions = LayoutOptions.CenterAndExpand;
            socialLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            var socialClamp = new StackLayout { Orientation = StackOrientation.Horizontal };
            socialClamp.VerticalOptions = LayoutOptions.EndAndExpand;
            socialClamp.Spacing = 0;
            // One PTS label per row, used by whichever case runs.
            var ptsLabel = new VELNENIXLabel {Text = "PTS", Style = Styles.TitleFontVELNENIXLabelBlue, VerticalTextAlignment = TextAlignment.End };
            var textLayout = new StackLayout { Padding = new Thickness(0, 0, 0, 10) };
            var innerBox = new StackLayout { Spacing = 0 };

			var boxHolder = new StackLayout{ Padding = new Thickness(20, 0, 20, 0) };
			boxHolder.Children.Add(new BoxView { Color = Colours.CellSeparatorColour, HeightRequest = 1 });
			innerLayout.Children.Add(textLayout);
			innerLayout.Children.Add(socialLayout);
			innerLayout.Children.Add(innerBox);
			innerLayout.Children.Add(boxHolder);

            // Every case that returns adds an icon, a heading and a tap handler on the whole row.
            // FacebookShare, TwitterFollow and TwitterShare switch to their no-points text and
            // leave out the number and PTS when Points is 0. FacebookLike always shows the number,
            // so 0 appears as "0 PTS".
            switch (bonus.Type)
            {
				case BonusType.FacebookShare:
					var facebookShare = new VELNENIXBoldLabel { Text = Strings.FacebookShare, Style = Styles.StandardFontLabelBoldOrange, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand };
					if (bonus.Points == 0)
					{
						facebookShare.Text = Strings.FacebookShareNoPoints;
					}
					facebookShare.StyleId = "lblFacebookShare";
					var facebookShareImage = new Image
					{
						Source = "facebook.png",
						Aspect = Aspect.AspectFit
					};
					facebookShareImage.StyleId = "imgFacebookShare";
					if (isIOS)
					{
						facebookShareImage.VerticalOptions = LayoutOptions.Start;
					}
					var fbPoints = new VELNENIXLabel { Text = bonus.Points.ToString(), Style = Styles.TitleFontVELNENIXLabelBlue, VerticalTextAlignment = TextAlignment.End };
					fbPoints.StyleId = "lblFBShare";
					socialLayout.Children.Add(facebookShareImage);
					if (bonus.Points != 0)
					{
						socialClamp.Children.Add(fbPoints);
						socialClamp.Children.Add(ptsLabel);
					}
					socialLayout.Children.Add(socialClamp);
					textLayout.Children.Add(facebookShare);

					// Tapping anywhere in the row starts ApplyBonus with this row's type.
					var shareTapGestureRecognizer = new TapGestureRecognizer();
					shareTapGestureRecognizer.Tapped += async (sender, e) =>
					{
						await ApplyBonus(BonusType.FacebookShare);
					};
					innerLayout.GestureRecognizers.Add(shareTapGestureRecognizer);
					return innerLayout;
				case BonusType.FacebookLike:
					var facebookLike = new VELNENIXBoldLabel { Text = Strings.FacebookLike, Style = Styles.StandardFontLabelBoldOrange, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand };
					facebookLike.StyleId = "lblFacebookLike";
					var facebookImage = new Image
					{
						Source = "facebook.png",
						Aspect = Aspect.AspectFit
					};
					facebookImage.StyleId = "imgFacebookLike";
					if (isIOS)
					{
						facebookImage.VerticalOptions = LayoutOptions.Start;
					}
					var fbLikePoints = new VELNENIXLabel { Text = bonus.Points.ToString(), Style = Styles.TitleFontVELNENIXLabelBlue, VerticalTextAlignment = TextAlignment.End };
					socialLayout.Children.Add(facebookImage);
					socialClamp.Children.Add(fbLikePoints);
					socialClamp.Children.Add(ptsLabel);
					socialLayout.Children.Add(socialClamp);
					textLayout.Children.Add(facebookLike);

					var likeTapGestureRecognizer = new TapGestureRecognizer();
					likeTapGestureRecognizer.Tapped += async (sender, e) =>
					{
						await ApplyBonus(BonusType.FacebookLike);
					};
					innerLayout.GestureRecognizers.Add(likeTapGestureRecognizer);
					return innerLayout;
					
				case BonusType.TwitterFollow:
					var twitterFollow = new VELNENIXBoldLabel{ Text = Strings.TwitterFollow, Style = Styles.StandardFontLabelBoldOrange, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand };
					if (bonus.Points == 0)
					{
						twitterFollow.Text = Strings.TwitterFollowNoPoints;
					}
					twitterFollow.StyleId = "lblTwitterFollow";
					var twitterFollowImage = new Image
					{
						Source = "twitter.png",
						Aspect = Aspect.AspectFit
					};
					twitterFollowImage.StyleId = "imgTwitterFollow";
					if (isIOS)
					{
						twitterFollowImage.VerticalOptions = LayoutOptions.Start;
					}
					var tfPoints = new VELNENIXLabel { Text = bonus.Points.ToString(), Style = Styles.TitleFontVELNENIXLabelBlue, VerticalTextAlignment = TextAlignment.End };
					tfPoints.StyleId = "lblTwitterFollowPts";
					socialLayout.Children.Add(twitterFollowImage);
					if (bonus.Points != 0)
					{
						socialClamp.Children.Add(tfPoints);
						socialClamp.Children.Add(ptsLabel);
					}
					socialLayout.Children.Add(socialClamp);
					textLayout.Children.Add(twitterFollow);

					var twitterFollowTapGestureRecognizer = new TapGestureRecognizer();
					twitterFollowTapGestureRecognizer.Tapped += async (sender, e) =>
					{
						await ApplyBonus(BonusType.TwitterFollow);
					};
					innerLayout.GestureRecognizers.Add(twitterFollowTapGestureRecognizer);
					return innerLayout;
					
				case BonusType.TwitterShare:
					var twitterShare = new VELNENIXBoldLabel{ Text = Strings.TwitterShare, Style = Styles.StandardFontLabelBoldOrange, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand };
					if (bonus.Points == 0)
					{
						twitterShare.Text = Strings.TwitterShareNoPoints;
					}
					twitterShare.StyleId = "lblTwitterShare";
					var twitterShareImage = new Image
					{
						Source = "twitter.png",
						Aspect = Aspect.AspectFit
					};
					twitterShareImage.StyleId = "imgTwitterShare";
					if (isIOS)
					{
						twitterShareImage.VerticalOptions = LayoutOptions.Start;
					}
					var tsPoints = new VELNENIXLabel { Text = bonus.Points.ToString(), Style = Styles.TitleFontVELNENIXLabelBlue, VerticalTextAlignment = TextAlignment.End };
					tsPoints.StyleId = "lblTwitterShare";
					socialLayout.Children.Add(twitterShareImage);
					if (bonus.Points != 0)
					{
						socialClamp.Children.Add(tsPoints);
						socialClamp.Children.Add(ptsLabel);
					}
					socialLayout.Children.Add(socialClamp);
					textLayout.Children.Add(twitterShare);

					var twitterShareTapGestureRecognizer = new TapGestureRecognizer();
					twitterShareTapGestureRecognizer.Tapped += async (sender, e) =>
					{
						await ApplyBonus(BonusType.TwitterShare);
					};
					innerLayout.GestureRecognizers.Add(twitterShareTapGestureRecognizer);
					return innerLayout;
            }
            // Reached only for types not handled above.
            return null;
        }

        /// <summary>
        /// Does nothing while a popup is open. For a Facebook or Twitter bonus it checks the
        /// in-memory account and a stored credential keyed by a prefix plus Settings.UserEmail. If
        /// either is missing, it pushes the login page and polls every 25 ms until the account
        /// exists and its status is no longer "processing". There is no time limit, so the call
        /// waits until the login page sets a final status.
        /// </summary>
        private async Task ApplyBonus(BonusType bonusType)
        {
            if (!popUpShowing)
            {
                if (bonusType == BonusType.FacebookLike || bonusType == BonusType.FacebookShare)
                {
                    bool hasFacebookCredentials = DependencyService.Get<IAccount>().FindCredentials("VELNENIX-Facebook" + Settings.UserEmail);
                    if (App.FacebookAccount == null || !hasFacebookCredentials)
                    {
                        await this.Navigation.PushAsync(new LoginPage());
                        while (App.FacebookAccount == null || App.FacebookAccount.Status == "processing")
						{
                            await Task.Delay(25);
                        }
						// After login, Android always pops the login page. iOS pops it only when
						// the status is "success existing".
						if (!isIOS || App.FacebookAccount.Status == "success existing")
						{
							await this.Navigation.PopAsync();
						}
                    }
                    // "user cancelled" clears the saved account. "error" shows the generic error
                    // and clears it. Any other status opens the post popup with the account's
                    // access token.
                    if (App.FacebookAccount.Status != "user cancelled")
                    {
                        if (App.FacebookAccount.Status != "error")
                        {
                            await ShowPopUp(App.FacebookAccount.AccessToken, false);
                        }
                        else
                        {
                            DialogService.ShowError(Strings.ErrorOccurred);
                            App.Instance.SaveFacebookAccount(null);
                        }
                    }
                    else
                    {
                        App.Instance.SaveFacebookAccount(null);
                    }

                }
                else if (bonusType == BonusType.TwitterFollow || bonusType == BonusType.TwitterShare)
                {
                    // Same flow as Facebook, with the Twitter login page and saved account.
                    bool hasTwitterCredentials = DependencyService.Get<IAccount>().FindCredentials("VELNENIX-Twitter" + Settings.UserEmail);
                    if (App.TwitterAccount == null || !hasTwitterCredentials)
                    {
                        await this.Navigation.PushAsync(new TwitterLoginPage());
                        while (App.TwitterAccount == null || App.TwitterAccount.Status == "processing")
                        {
                            await Task.Delay(25);
                        }
						if (!isIOS || App.TwitterAccount.Status == "success existing")
						{
                            await this.Navigation.PopAsync();
						}
                    }
                    if (App.TwitterAccount.Status != "user cancelled")
                    {
                        if (App.TwitterAccount.Status != "error")
                        {
                            // An empty token makes ShowPopUp build the Twitter variant, and
                            // isFollow chooses between follow and tweet.
                            if (bonusType == BonusType.TwitterFollow)
                            {
                                await ShowPopUp("", true);
                            }
                            else if (bonusType == BonusType.TwitterShare)
							{
								await ShowPopUp("", false);
							}
                        }
                        else
                        {
                            DialogService.ShowError(Strings.ErrorOccurred);
                            App.Instance.SaveTwitterAccount(null);
                        }
                    }
                    else
                    {
                        App.Instance.SaveTwitterAccount(null);
                    }
                }
            }
        }

        /// <summary>
        /// Shown only until the first rebuild; the background image depends on the platform.
        /// </summary>
        private ContentPage SetupBlankScreen()
		{
			var blankScreen = new ContentPage();
			if (Device.OS == TargetPlatform.Android) 
			{
                blankScreen.BackgroundImage = "background.jpg";
			}
			else
			{
				blankScreen.BackgroundImage = "loadingOrdersBackground.jpg";
			}
			return blankScreen;
		}

		/// <summary>
		/// Records the order the user swipes to, but only after the first build and only when
		/// orders are loaded. Pages are matched by their Title against OrderReference; a Title that
		/// matches no order gives -1 and changes nothing. With a single order, or while
		/// HomePopUpShown is set, nothing is stored.
		/// </summary>
		protected override void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();
            if (!IsFirst && ViewModel.CurrentOrders != null && CurrentPage != null)
            {
                List<JourneyDetail> journeys = ViewModel.CurrentOrders.ToList();
                if (journeys.Count != 1 && !Settings.HomePopUpShown)
                {
                    int itemtoSelect = journeys.FindIndex(j => j.OrderReference == CurrentPage.Title);
                    if (itemtoSelect != -1 && itemtoSelect != journeys.Count)
                    {
                        Settings.OrderRef = journeys[itemtoSelect].OrderReference;
                    }
                }
                // On Android the home popup flag is cleared once the user reaches the first
                // order's page, which resumes tracking on later swipes.
                if (Device.OS == TargetPlatform.Android && Settings.HomePopUpShown)
				{
					if (journeys.Count > 0 && journeys[0].OrderReference == CurrentPage.Title)
					{
						Settings.HomePopUpShown = false;
					}
				}
            }
        }
    }
}
