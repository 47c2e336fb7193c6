/*
 * Runs the review screen for one journey: four five-star rating rows, three checkboxes and a
 * Submit button, all writing into a ReviewViewModel. After a successful submit it fetches the
 * available bonuses. If a review-share bonus exists, it swaps the page content for a popup host
 * offering Facebook and Twitter share rows; otherwise it closes the page. Tapping a share row runs
 * ApplyBonus, which makes sure a social account exists (pushing a login page and polling App's
 * account status), then ShowPopUp shows an editable review text whose Share button posts it and
 * closes the page. An empty token marks the Twitter path throughout, and popUpShowing, shared by
 * ApplyBonus and ShowPopUp, stops popups from stacking.
 */
using System;
using System.Threading.Tasks;
using VELNENIX;
using Xamarin.Forms;
using LinqToTwitter;
using Plugin.Settings;
using System.Net.Http;
using System.Linq;
using XLabs.Forms.Controls;
using CheckBox = XLabs.Forms.Controls.CheckBox;
using XLabs.Ioc;
using XLabs.Platform.Device;
using System.Collections.Generic;
using ElmeVik.ApiService;

namespace VELNENIX
{
    public partial class RateUsPage : ContentPage
    {
        /// <summary>
        /// Cleared only in the cancelled-token branch of the Facebook callback on platforms other
        /// than Android.
        /// </summary>
        bool fbInstalled = true;
        /// <summary>
        /// True from the end of ShowPopUp until Share or Cancel is pressed; ApplyBonus returns at
        /// once while it is set, so repeated taps on a share row cannot open a second popup.
        /// </summary>
        bool popUpShowing = false;
        /// <summary>
        /// Single popup host for the page; ShowReviewShareLayout makes it the page content, and
        /// ShowPopUp and its buttons call ShowPopup and DismissPopup on it.
        /// </summary>
        VELNENIXPopupLayout _PopUpLayout = new VELNENIXPopupLayout();
        /// <summary>
        /// Cast of BindingContext; it is null if BindingContext ever holds something other than a
        /// ReviewViewModel, and every handler below dereferences it.
        /// </summary>
        private ReviewViewModel ViewModel { get { return this.BindingContext as ReviewViewModel; } }

        /// <summary>
        /// OnPlatform takes iOS, Android and Windows Phone values in that order, so this is true
        /// only on iOS.
        /// </summary>
        bool isIOS = Device.OnPlatform(true, false, false);
        /// <summary>
        /// Besides showing the title row, this decides whether closing the page uses PopModalAsync
        /// or PopAsync.
        /// </summary>
        bool _showTitle = false;

        /// <summary>
        /// journeyID goes only to the view model; showTitle selects both the title row and the way
        /// the page is later closed.
        /// </summary>
        public RateUsPage(int journeyID, bool showTitle)
        {
            Settings.ActivePage = CurrentPageEnum.Undefined;

            // BindingContext is set before InitializeComponent so the XAML bindings for
            // DisplayName, Title, ProblemDescription and Description resolve against this view
            // model. SetUpStarRatings must run after InitializeComponent because it looks up the
            // named star images.
            this.BindingContext = new ReviewViewModel(journeyID);
            InitializeComponent();
            _showTitle = showTitle;
            SetUpStarRatings();
            SetUpUI();

            // Replaces the static App callback, so the most recently built RateUsPage receives
            // Facebook login results. A real token opens the share popup in its Facebook form,
            // since the token is not empty. The literal "cancelled" pops this page on Android and
            // shows an error elsewhere.
            App.PostSuccessFacebookAction = async token =>
            {
                if (token != "cancelled")
                {
                    await ShowPopUp(token);
                }
                else
                {
                    if (Device.OS == TargetPlatform.Android)
                    {
                        await this.Navigation.PopAsync();
                    }
                    else
                    {
                        fbInstalled = false;
                        DialogService.ShowError(Strings.FacebookNotInstalled);
                    }
                }


            };
        }

        /// <summary>
        /// Forces a full garbage collection and then a generation-0 collection.
        /// </summary>
        public void OnDisappearing(object sender, EventArgs e)
        {
            GC.Collect();
            GC.Collect(0);
        }

        /// <summary>
        /// Builds the controls made in code and places them in the XAML containers titleLayout,
        /// checkBoxesLayout and slButton.
        /// </summary>
        void SetUpUI()
        {
            // TitleLayout
            if (_showTitle)
            {
                TitleLayout();
            }
            else
            {
                titleLayout.IsVisible = false;
            }

            // Runs on every appearance but fetches only while DisplayName is the empty string, so
            // a name already loaded is not fetched again.
            this.Appearing += async (object sender, EventArgs e) =>
            {
                if (this.ViewModel.DisplayName == "")
                {
                    await ViewModel.ExecutableFetchDisplayNameCommand();
                }
            };


            // Three horizontal rows, each holding one checkbox followed by its label.
            StackLayout hbDeliveredOnTime = new StackLayout() { Orientation = StackOrientation.Horizontal }, hbRecommendUs = new StackLayout() { Orientation = StackOrientation.Horizontal }, hbHadProblem = new StackLayout() { Orientation = StackOrientation.Horizontal };
            //Delivered On Time
            CheckBox deliveredOnTime = new CheckBox() { HorizontalOptions = LayoutOptions.Start, FontSize = 16, BindingContext = ViewModel.DeliveredOnTime };
            hbDeliveredOnTime.Children.Add(deliveredOnTime);
            hbDeliveredOnTime.Children.Add(new Label() { HorizontalOptions = LayoutOptions.Start, Style = Styles.StandardFontLabel, Text = Strings.DeliveredOnTime, VerticalTextAlignment = TextAlignment.Center });
            // Gesture for Checkbox label text
            var tapGestureDeliveredOnTime = new TapGestureRecognizer();
            // Tapping anywhere in the row, including the label, toggles the box; the change raises
            // PropertyChanged, so a row tap and a box tap both reach
            // deliveredOnTime_PropertyChanged.
            tapGestureDeliveredOnTime.Tapped += (sender, e) =>
            {
                deliveredOnTime.Checked = !deliveredOnTime.Checked;
            };
            hbDeliveredOnTime.GestureRecognizers.Add(tapGestureDeliveredOnTime);

            //Recommend Us
            CheckBox recommendUs = new CheckBox() { HorizontalOptions = LayoutOptions.Start, FontSize = 16, BindingContext = ViewModel.RecommendUs };
            hbRecommendUs.Children.Add(recommendUs);
            hbRecommendUs.Children.Add(new Label() { HorizontalOptions = LayoutOptions.Start, Style = Styles.StandardFontLabel, Text = Strings.RecommendUs, VerticalTextAlignment = TextAlignment.Center });
            // Gesture for Checkbox label text
            var tapGestureRecommendUs = new TapGestureRecognizer();
            tapGestureRecommendUs.Tapped += (sender, e) =>
            {
                recommendUs.Checked = !recommendUs.Checked;
            };
            hbRecommendUs.GestureRecognizers.Add(tapGestureRecommendUs);

            //Had Problem
            CheckBox hadProblem = new CheckBox() { HorizontalOptions = LayoutOptions.Start, FontSize = 16, BindingContext = ViewModel.HadProblem };
            hbHadProblem.Children.Add(hadProblem);
            hbHadProblem.Children.Add(new Label() { HorizontalOptions = LayoutOptions.Start, Style = Styles.StandardFontLabel, Text = Strings.HadProblem, VerticalTextAlignment = TextAlignment.Center });
            // Gesture for Checkbox label text
            var tapGestureHadProblem = new TapGestureRecognizer();
            tapGestureHadProblem.Tapped += (sender, e) =>
            {
                hadProblem.Checked = !hadProblem.Checked;
            };
            hbHadProblem.GestureRecognizers.Add(tapGestureHadProblem);

            // Binding 
            recommendUs.PropertyChanged += recommendUs_PropertyChanged;
            // The handlers fire on every property change of the checkbox, not only Checked, and
            // each time copy the current Checked value into the view model.
            deliveredOnTime.PropertyChanged += deliveredOnTime_PropertyChanged;
            hadProblem.PropertyChanged += hadProblem_PropertyChanged;

            // Rows are added in this order: delivered on time, recommend us, had a problem.
            checkBoxesLayout.Children.Add(hbDeliveredOnTime);
            checkBoxesLayout.Children.Add(hbRecommendUs);
            checkBoxesLayout.Children.Add(hbHadProblem);

            // Confirm Button
            Button confirmBtn = new VELNENIXCurvedButton() { Text = "Submit", Style = Styles.StandardButtonStyle, StyleId = "btnSubmit" };
            // The share layout is shown only when the submit command returns true; on false the
            // form stays as it is for another try.
            confirmBtn.Clicked += async (object sender, EventArgs e) =>
            {
                var success = await ViewModel.ExecuteSubmitReviewUserCommand();

                if (success)
                    await ShowReviewShareLayout();
            };
            slButton.Children.Add(confirmBtn);

            // Android gets a transparent title icon and the order history title; other platforms
            // get the review title and a cog toolbar item that pushes CogActionPage without
            // awaiting it.
            if (Device.OS == TargetPlatform.Android)
            {
                NavigationPage.SetTitleIcon(this, "transparent.png");
                this.Title = Strings.OrderHistory;
            }
            else
            {
                this.Title = Strings.Review;
                ToolbarItems.Add(new ToolbarItem()
                {
                    Icon = "cog.png",

                    Command = new Command(() =>
                    {
                        this.Navigation.PushAsync(new CogActionPage());
                    })
                });
            }
            // Blank back-button text for pages pushed on top of this one, such as the login pages
            // and CogActionPage.
            NavigationPage.SetBackButtonTitle(this, "");
        }

        /// <summary>
        /// Runs after a successful submit and either closes the page or replaces its whole content
        /// with the share offer.
        /// </summary>
        async Task ShowReviewShareLayout()
        {
            await ViewModel.ExecutableFetchAvailableBonusesCommand();

            // Only the first ReviewShare bonus is used, and its Points value feeds both the
            // Facebook and the Twitter rows.
            var reviewShareBonus = ViewModel.AvailableBonuses.Where(b => b.Type == BonusType.ReviewShare).FirstOrDefault();

            if (reviewShareBonus == null)
            {
                // Closes the page the same way it was opened: modally when shown with its title
                // row (from My Bags), otherwise by a normal pop (from Order History).
                if (_showTitle)
                    await this.Navigation.PopModalAsync();
                else
                    await this.Navigation.PopAsync();

                return;
            }

            // The new content is built from scratch; the XAML form is dropped when this content is
            // assigned.
            ScrollView sv = new ScrollView();
            StackLayout sl = new StackLayout() { Orientation = StackOrientation.Vertical, Padding = new Thickness(20, 20), Spacing = 20, BackgroundColor = Colours.BackgroundColour };

            // The heading is laid out as a horizontal row holding a 2-unit line, the title label
            // and a second 2-unit line.
            var topLayout = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            var upperLineLayout = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            upperLineLayout.Children.Add(new BoxView { Color = Colours.AttentionButtonBackgroundColour, HeightRequest = 2 });
            topLayout.Children.Add(upperLineLayout);
            topLayout.Children.Add(new VELNENIXLabel { Text = "REVIEW SUBMITTED", Style = Styles.TitleFontVELNENIXLabel, StyleId = "lblReviewwSubmitted" });
            var lowerLineLayout = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            lowerLineLayout.Children.Add(new BoxView { Color = Colours.AttentionButtonBackgroundColour, HeightRequest = 2 });
            topLayout.Children.Add(lowerLineLayout);

            sl.Children.Add(topLayout);
            sl.Children.Add(new Label { Text = Strings.ReviewSubmittedDescription });
            // Both rows get the same points value from the one review-share bonus.
            sl.Children.Add(BonusInnerLayout(BonusType.FacebookShare, reviewShareBonus.Points));
            sl.Children.Add(BonusInnerLayout(BonusType.TwitterShare, reviewShareBonus.Points));

            sv.Content = sl;

            _PopUpLayout.Content = sv;
            // The popup layout becomes the page content so that ShowPopUp can overlay its frame on
            // the share offer.
            this.Content = _PopUpLayout;
        }

        /// <summary>
        /// Fills the XAML title row used when the page is shown modally; non-Android platforms get
        /// 30 units of top padding instead of 10.
        /// </summary>
        void TitleLayout()
        {
            if (Device.OS == TargetPlatform.Android)
            {
                titleLayout.Padding = new Thickness(20, 10);
            }
            else
            {
                titleLayout.Padding = new Thickness(20, 30, 20, 10);
            }

            var backArrow = new Image { Source = "xicon.png", HorizontalOptions = LayoutOptions.Start };
            var backArrowTapGestureRecognizer = new TapGestureRecognizer();
            // The recognizer is attached to the whole title row, not just the icon, so a tap
            // anywhere on the row closes the modal page.
            backArrowTapGestureRecognizer.Tapped += async (object sender, EventArgs e) =>
            {
                await this.Navigation.PopModalAsync();
            };


            titleLayout.GestureRecognizers.Add(backArrowTapGestureRecognizer);
            titleLayout.Children.Add(backArrow);
            titleLayout.Children.Add(new Label { Text = Strings.Cancel, Style = Styles.TitleFontLabelWhite, HorizontalOptions = LayoutOptions.StartAndExpand });
        }

        /// <summary>
        /// Builds one tappable share block with the label on top, a row of icon, points and PTS
        /// below, then a spacer and a separator. Only FacebookShare and TwitterShare produce a
        /// block.
        /// </summary>
        View BonusInnerLayout(BonusType bonus, int points)
        {
            var mainLayout = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 10 };
            var rightLayout = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.CenterAndExpand, Spacing = 0 };

            VELNENIXLabel pts = new VELNENIXLabel() { Text = "PTS", Style = Styles.TitleFontVELNENIXLabelBlue, VerticalTextAlignment = TextAlignment.End };

            var leftLayout = new StackLayout();
            var spacerLayout = new StackLayout { Spacing = 0 };
            var separatorLayout = new StackLayout { Padding = new Thickness(20, 0, 20, 0) };
            separatorLayout.Children.Add(new BoxView { Color = Colours.CellSeparatorColour, HeightRequest = 0.5 });

            mainLayout.Children.Add(leftLayout);
            mainLayout.Children.Add(rightLayout);
            mainLayout.Children.Add(spacerLayout);
            mainLayout.Children.Add(separatorLayout);

            switch (bonus)
            {
                case BonusType.FacebookShare:
                    VELNENIXBoldLabel fbLabel = new VELNENIXBoldLabel
                    {
                        Text = Strings.FacebookShare,
                        Style = Styles.StandardFontLabelBoldOrange,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        StyleId = "lblFacebookShare"
                    };

                    // With zero points the label switches to its no-points text.
                    if (points == 0)
                    {
                        fbLabel.Text = Strings.FacebookShareNoPoints;
                    }

                    Image fbIcon = new Image
                    {
                        Aspect = Aspect.AspectFit,
                        Source = "facebook.png",
                        StyleId = "imgFacebookShare"
                    };
                    if (isIOS)
                        fbIcon.VerticalOptions = LayoutOptions.Start;

                    var fbEarnedPointsLabel = new VELNENIXLabel { Text = points.ToString(), Style = Styles.TitleFontVELNENIXLabelBlue, VerticalTextAlignment = TextAlignment.Center };
                    rightLayout.Children.Add(fbIcon);

                    // With points 50 the row shows the icon, "50" and "PTS"; with 0 it shows only
                    // the icon.
                    if (points != 0)
                    {
                        rightLayout.Children.Add(fbEarnedPointsLabel);
                        rightLayout.Children.Add(pts);
                    }

                    leftLayout.Children.Add(fbLabel);
                    var tapGestureFB = new TapGestureRecognizer();
                    tapGestureFB.Tapped += async (object sender, EventArgs e) =>
                    {
                        await ApplyBonus(BonusType.FacebookShare);
                    };
                    // The tap is attached to the whole block, so touching the label, icon or
                    // points all start ApplyBonus.
                    mainLayout.GestureRecognizers.Add(tapGestureFB);
                    return mainLayout;

                case BonusType.TwitterShare:
                    VELNENIXBoldLabel twitterLabel = new VELNENIXBoldLabel
                    {
                        Text = Strings.TwitterShare,
                        Style = Styles.StandardFontLabelBoldOrange,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        StyleId = "lblTwitterShare"
                    };

                    if (points == 0)
                    {
                        twitterLabel.Text = Strings.FacebookShareNoPoints;
                    }

                    Image twitterIcon = new Image
                    {
                        Aspect = Aspect.AspectFit,
                        Source = "facebook.png",
                        StyleId = "imgTwitterShare"
                    };
                    if (isIOS)
                        twitterIcon.VerticalOptions = LayoutOptions.Start;

                    var twitterEarnedPointsLabel = new VELNENIXLabel { Text = points.ToString(), Style = Styles.TitleFontVELNENIXLabelBlue, VerticalTextAlignment = TextAlignment.Start };
                    rightLayout.Children.Add(twitterIcon);

                    if (points != 0)
                    {
                        rightLayout.Children.Add(twitterEarnedPointsLabel);
                        rightLayout.Children.Add(pts);
                    }

                    leftLayout.Children.Add(twitterLabel);
                    var tapGestureTwitter = new TapGestureRecognizer();
                    tapGestureTwitter.Tapped += async (object sender, EventArgs e) =>
                    {
                        await ApplyBonus(BonusType.TwitterShare);
                    };
                    mainLayout.GestureRecognizers.Add(tapGestureTwitter);
                    return mainLayout;
                default:
                    // Any other bonus type yields null; the two callers pass only FacebookShare
                    // and TwitterShare.
                    return null;
            }
        }

        /// <summary>
        /// Makes sure the chosen social account is usable, then opens the share popup, or clears
        /// the saved account on cancel or error.
        /// </summary>
        async Task ApplyBonus(BonusType bonusType)
        {
            // A popup is already open, so nothing happens until it is dismissed.
            if (popUpShowing) return;

            if (bonusType == BonusType.FacebookShare)
            {
                // Stored credentials are looked up under a service-specific prefix joined to the
                // signed-in user's email.
                var accountFound = DependencyService.Get<IAccount>().FindCredentials("VELNENIX-Facebook" + Settings.UserEmail);

                // Login is needed when there is no in-memory account or no stored credentials.
                // After pushing the login page this polls every 25 ms, with no timeout, until the
                // login page sets an account whose status is no longer "processing".
                if (App.FacebookAccount == null || !accountFound)
                {
                    await this.Navigation.PushAsync(new LoginPage());

                    while ((App.FacebookAccount == null) || App.FacebookAccount.Status == "processing")
                    {
                        await Task.Delay(25);
                    }

                    // The login page is popped here on every platform except iOS; on iOS it is
                    // popped only for "success existing".
                    if (!isIOS || App.FacebookAccount.Status == "success existing")
                        await this.Navigation.PopAsync();
                }

                // "user cancelled" clears the saved account, "error" shows an error and clears it,
                // and any other status opens the popup with the Facebook access token.
                if (App.FacebookAccount.Status == "user cancelled")
                {
                    App.Instance.SaveFacebookAccount(null);
                }

                else
                {
                    if (App.FacebookAccount.Status == "error")
                    {
                        DialogService.ShowError(Strings.ErrorOccurred);
                        App.Instance.SaveFacebookAccount(null);
                    }

                    else
                    {
                        await ShowPopUp(App.FacebookAccount.AccessToken);
                    }
                }
            }
            else if (bonusType == BonusType.TwitterShare)
            {
                // Same flow as Facebook, using Twitter's credential prefix and login page.
                var accountFound = DependencyService.Get<IAccount>().FindCredentials("VELNENIX-Twitter" + Settings.UserEmail);

                if (App.TwitterAccount == null || !accountFound)
                {
                    await this.Navigation.PushAsync(new TwitterLoginPage());

                    while (App.TwitterAccount == null || App.TwitterAccount.Status == "processing")
                    {
                        await Task.Delay(25);
                    }

                    if (!isIOS || App.TwitterAccount.Status == "success existing")
                        await this.Navigation.PopAsync();
                }
                if (App.TwitterAccount.Status == "user cancelled")
                {
                    App.Instance.SaveTwitterAccount(null);
                }
                else
                {
                    if (App.TwitterAccount.Status == "error")
                    {
                        DialogService.ShowError(Strings.ErrorOccurred);
                        App.Instance.SaveTwitterAccount(null);
                    }

                    else
                    {
                        // An empty token is what makes ShowPopUp build its Twitter form.
                        await ShowPopUp("");
                    }
                }
            }

        }

        /// <summary>
        /// Builds and shows the share dialog; a non-empty token gives the Facebook form and an
        /// empty one the Twitter form, which changes the header, the button text, the prefilled
        /// text and the length limit.
        /// </summary>
        async Task ShowPopUp(string token)
        {
            // The frame is 300 by 220, narrowed to 260 on iOS.
            var frame = new Frame { WidthRequest = 300, HeightRequest = 220, OutlineColor = Color.Blue, BackgroundColor = Colours.FormBackgroundColour };
            if (isIOS)
                frame.WidthRequest = 260;

            var ml = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };
            var hl = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand };

            string header = "";
            string text = "";
            string methodText = "";

            if (token != "")
            {
                header = "Share a Review on Facebook";
                text = "Write a Review:";
                methodText = "Share";
            }
            else
            {
                header = "Tweet a Review";
                text = "Write a Review:";
                methodText = "Tweet";
            }

            ml.Children.Add(
                new Label { Text = header, VerticalOptions = LayoutOptions.CenterAndExpand, Style = Styles.TitleFontLabel });

            ml.Children.Add(
                new Label { Text = text });


            VELNENIXShareEditor additionalText = new VELNENIXShareEditor { HeightRequest = 80, Style = Styles.StandardVELNENIXEntryStyle };
            // Average of the four ratings. For ratings 5, 4, 4 and 3 it is 16/4 = 4, giving "4/5";
            // for 4, 4, 4 and 3 it is 3.75. With whole-number ratings the quotient has at most two
            // decimals, so the rounding does not change it.
            var overallAvg = ((decimal)(ViewModel.RateBookingProcess + ViewModel.RateCustomerServiceStaff + ViewModel.RateService + ViewModel.RateValue)) / 4m;

            if (token != "") // fb
                additionalText.Text = "My Parcelwise (https://www.facebook.com/parcelwise/) Review: " + ViewModel.Description + " Overall rating: " + Math.Round(overallAvg, 2) + "/5";
            else // twitter
            {
                // max characters for editor
                additionalText.TextChanged += (object sender, TextChangedEventArgs args) =>
                {
                    var currentText = additionalText.Text;

                    // Deleting the inputed character if the result surpasses the limit
                    if (currentText.Length > 150)
                    {
                        currentText = currentText.Remove(currentText.Length - 1);
                        additionalText.Text = currentText;
                    }
                };
                additionalText.Text = "My parcelwise Review: " + ViewModel.Description + " Rating: " + Math.Round(overallAvg, 2) + "/5";
            }

            ml.Children.Add(additionalText);

            var confirmBtn = new Button
            {
                Text = methodText,
                Style = Styles.StandardButtonStyle,
                VerticalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = 75,
                MinimumWidthRequest = 75
            };

            // Share closes the popup, clears the flag, posts the edited text with the token (empty
            // for Twitter), then closes the page the same way it was opened.
            confirmBtn.Clicked += async (object sender, EventArgs e) =>
            {
                _PopUpLayout.DismissPopup();
                popUpShowing = false;
                if (token != "")
                    await ViewModel.ExecuteReviewShare(token, additionalText.Text);
                else
                    await ViewModel.ExecuteReviewShare("", additionalText.Text);

                if (_showTitle)
                    await Navigation.PopModalAsync();
                else
                    await Navigation.PopAsync();
            };
            hl.Children.Add(confirmBtn);

            var cancelBtn = new Button
            {
                Text = "Cancel",
                Style = Styles.EmptyBackgroundButtonStyle,
                VerticalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = 75,
                MinimumWidthRequest = 75
            };
            // Cancel only closes the popup, leaving the share offer on screen so the user can
            // choose again.
            cancelBtn.Clicked += (object sender, EventArgs e) =>
            {
                _PopUpLayout.DismissPopup();
                popUpShowing = false;
            };
            hl.Children.Add(cancelBtn);
            ml.Children.Add(hl);

            // On iOS the content is wrapped in a ScrollView inside the fixed-height frame.
            if (isIOS)
            {
                var pl = new ScrollView();
                pl.Content = ml;
                frame.Content = pl;
            }
            else
                frame.Content = ml;

            // x is the free horizontal space in device-independent units divided by 4. For a
            // 1080-pixel-wide display at scale 3 that is 360, and with a 300-wide frame x = (360 -
            // 300) / 4 = 15. The frame's top sits at 150 everywhere except iOS, where it is 75.
            var device = XLabs.Ioc.Resolver.Resolve<IDevice>();
            double x = (((device.Display.Width / device.Display.Scale)) - frame.WidthRequest) / 4;

            if (!isIOS)
            {
                _PopUpLayout.ShowPopup(frame, Constraint.Constant(x), Constraint.Constant(150), null, null);
            }
            else
            {
                _PopUpLayout.ShowPopup(frame, Constraint.Constant(x), Constraint.Constant(75), null, null);
            }

            // Set only after ShowPopup returns, so the ApplyBonus guard applies from this point
            // on.
            popUpShowing = true;
        }

        /// <summary>
        /// Wires 20 star images named topic_1 to topic_5 for four topics. Each one must exist in
        /// the XAML, because FindByName returns null for a missing name and setting its Source then
        /// throws a NullReferenceException.
        /// </summary>
        void SetUpStarRatings()
        {
            for (int i = 1; i < 6; i++)
            {
                CreateStars("service", i);
                CreateStars("booking", i);
                CreateStars("customer", i);
                CreateStars("value", i);
            }
        }

        /// <summary>
        /// Sets one star to outline and gives it a tap handler that records the rating for its
        /// topic and redraws that topic's row.
        /// </summary>
        void CreateStars(string topic, int i)
        {
            var star = this.FindByName<Image>(topic + "_" + i);
            star.Source = "star_outline.png";
            var starTapGesture = new TapGestureRecognizer();
            starTapGesture.Tapped += (sender, e) =>
            {
                Image s = (Image)sender;
                // The rating comes from the last character of the tapped image's StyleId, not from
                // i, so a StyleId ending in "3" gives rating 3 whatever name the image was found
                // by.
                int rating = (int)Char.GetNumericValue(s.StyleId[s.StyleId.Length - 1]);
                if (topic == "service")
                {
                    ViewModel.RateService = rating;
                }
                else if (topic == "booking")
                {
                    ViewModel.RateBookingProcess = rating;
                }
                else if (topic == "customer")
                {
                    ViewModel.RateCustomerServiceStaff = rating;
                }
                else if (topic == "value")
                {
                    ViewModel.RateValue = rating;
                }

                // Fills stars 1 to rating and resets the rest to outline. After tapping star 3,
                // images 1–3 show selected and 4–5 show outline, so the row always reflects the
                // last tap.
                for (int j = 1; j <= rating; j++)
                {
                    var selectedStar = this.FindByName<Image>(topic + "_" + j);
                    selectedStar.Source = "star_selected.png";
                }
                // Setting the rest of the stars
                if (rating < 5)
                {
                    // Tapping star 5 fills the whole row and leaves nothing to reset.
                    for (int k = rating + 1; k <= 5; k++)
                    {
                        var outlineStar = this.FindByName<Image>(topic + "_" + k);
                        outlineStar.Source = "star_outline.png";
                    }
                }

            };
            star.GestureRecognizers.Add(starTapGesture);
        }

        /// <summary>
        /// The problem editor, its label and slProblem are shown or hidden together, following the
        /// checkbox.
        /// </summary>
        void hadProblem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            ViewModel.HadProblem = cb.Checked;
            problemDescriptionEditor.IsVisible = cb.Checked;
            lblProblemDescription.IsVisible = cb.Checked;
            slProblem.IsVisible = cb.Checked;
        }

        /// <summary>
        /// Copies the checkbox state into the view model on each property change.
        /// </summary>
        void deliveredOnTime_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            ViewModel.DeliveredOnTime = cb.Checked;
        }

        /// <summary>
        /// Copies the checkbox state into the view model on each property change.
        /// </summary>
        void recommendUs_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            ViewModel.RecommendUs = cb.Checked;
        }
    }
}
