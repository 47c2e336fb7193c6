/*
 * Builds the account screen of a Xamarin.Forms app. It shows the user's name and e-mail, reward
 * points and a list of social bonuses, plus buttons that remove stored Facebook or Twitter
 * credentials and a version footer. Each time the page appears, OnAppearing waits for the view
 * model to fetch the account and then the bonuses; SetupUserInterface then builds the layout once
 * and afterwards only refreshes the name and e-mail labels. Tapping a bonus runs ApplyBonus, which
 * may push a login page and poll the shared App account until its status settles, then opens a
 * post, tweet or follow popup through ShowPopUp. The popUpShowing flag links these paths: it
 * blocks navigation and new bonus flows while a popup is open, and only the popup's own buttons
 * clear it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using ElmeVik.ApiService;

namespace VELNENIX
{
  public partial class MyAccountPage : ContentPage
  {
    /// <summary>
    /// Device.OnPlatform takes the iOS, Android and Windows Phone values in that order, so this is
    /// true only on iOS. It sets popup sizes and offsets, icon alignment, and whether ApplyBonus
    /// pops the login page.
    /// </summary>
    private bool isIOS = Device.OnPlatform(true, false, false);
    /// <summary>
    /// Set true by the first SetupUserInterface call, so later appearances only refresh the labels
    /// instead of rebuilding the page.
    /// </summary>
    public bool IsNotFirst { get; set; }
    /// <summary>
    /// Cleared when the Facebook callback reports "cancelled" on a platform other than Android,
    /// where that case is reported as Facebook not being installed.
    /// </summary>
    bool fbInstalled = true;
    /// <summary>
    /// True from the end of ShowPopUp until Share/Confirm or Cancel is pressed. While it is true,
    /// the edit and order-history buttons and every bonus tap do nothing.
    /// </summary>
    bool popUpShowing = false;
    /// <summary>
    /// Hosts the whole page: SetupUserInterface makes it the page Content, and ShowPopUp lays its
    /// popups over the scroll view inside it.
    /// </summary>
    VELNENIXPopupLayout _PopUpLayout = new VELNENIXPopupLayout();

    /// <summary>
    /// Uses an "as" cast, so this is null if BindingContext is set to anything other than a
    /// MyAccountViewModel.
    /// </summary>
    private MyAccountViewModel ViewModel { get { return BindingContext as MyAccountViewModel; }}

    /// <summary>
    /// Kept as a field because ApplyBonus and the remove-button handlers show or hide it after the
    /// layout is built.
    /// </summary>
    private StackLayout socialLogoutLayout = new StackLayout {
      Padding = new Thickness(20, 20),
      Spacing = 10,
      Orientation = StackOrientation.Vertical
    };

    /// <summary>
    /// Both remove buttons are fields so ApplyBonus, SetupUserInterface and each other's click
    /// handlers can toggle their visibility; the container is hidden once neither button is
    /// visible.
    /// </summary>
    private VELNENIXCurvedButton fbLogoutBtn = new VELNENIXCurvedButton {
      Text = "Remove Facebook Account",
      Style = Styles.GreyBackgroundButtonStyle,
      HorizontalOptions = LayoutOptions.FillAndExpand,
    };

    private VELNENIXCurvedButton twitterLogoutBtn = new VELNENIXCurvedButton {
      Text = "Remove Twitter Account",
      Style = Styles.GreyBackgroundButtonStyle,
      HorizontalOptions = LayoutOptions.FillAndExpand,
    };

    /// <summary>
    /// The name and e-mail labels are fields so SetupUserInterface can rewrite their text on every
    /// appearance without rebuilding the layout.
    /// </summary>
    private VELNENIXLabel fullNameLabel = new VELNENIXLabel {
      Style = Styles.TitleFontVELNENIXLabel,
      StyleId = "lblFullName"
    };

    private Label emailLabel = new Label { 
      Style = Styles.StandardFontLabel,
      StyleId = "lblEmail"
    };

    public MyAccountPage()
    {
      // Set before InitializeComponent and SetUpView, so the ViewModel property already resolves
      // when later code reads it.
      BindingContext = new MyAccountViewModel();
      Settings.ActivePage = CurrentPageEnum.Undefined;
      InitializeComponent();
      SetUpView();

      // Registers the handler the app calls after a Facebook login attempt. A real token opens the
      // wall-post popup. The literal "cancelled" pops the top page on Android; on other platforms
      // it is shown as Facebook not being installed.
      App.PostSuccessFacebookAction = async (token) => {
        if(token != "cancelled")
        {
          await ShowPopUp(token, false);
        }
        else if (Device.OS == TargetPlatform.Android)
        {
          // On Android a cancelled login removes the page on top of the navigation stack.
          await Navigation.PopAsync();
        }
        else
        {
          fbInstalled = false;
          DialogService.ShowError(Strings.FacebookNotInstalled);
        }
      };
    }

    /// <summary>
    /// Both fetches are awaited in order before SetupUserInterface runs, because the account, point
    /// totals and bonus list it reads come from them.
    /// </summary>
    public async void OnAppearing(object sender, EventArgs e)
    {
      await ViewModel.ExecutableFetchAccountCommand();
      await ViewModel.ExecutableFetchAvailableBonusesCommand();
      SetupUserInterface();
    }

    public void OnDisappearing(object sender, EventArgs e)
    {
      // Forces a full garbage collection, then a generation-0 collection, each time the page
      // disappears.
      GC.Collect();
      GC.Collect(0);
    }

    /// <summary>
    /// Sets the page title and adds platform chrome: a transparent title icon on Android, or a cog
    /// toolbar item that pushes CogActionPage on every other platform.
    /// </summary>
    private void SetUpView()
    {
      Title = Strings.MyAccount;

      if (Device.OS == TargetPlatform.Android)
      {
        NavigationPage.SetTitleIcon(this, "transparent.png");
      }
      else
      {
        ToolbarItems.Add(new ToolbarItem
        {
          Icon = "cog.png",
          Command = new Command(() => 
          {
            Navigation.PushAsync(new CogActionPage(), true);
          })
        });
      }

      // With an empty back-button title, pages pushed from here show a back button with no text.
      NavigationPage.SetBackButtonTitle(this, "");
    }

    /// <summary>
    /// Builds and shows a popup on _PopUpLayout for one of three actions chosen by the arguments. A
    /// non-empty token means a Facebook wall post. An empty token with isFollow false means a
    /// tweet, and an empty token with isFollow true means a Twitter follow. The Share/Confirm
    /// handler captures both arguments and calls the matching view-model method, so callers must
    /// pass the pair that fits the bonus.
    /// </summary>
    async Task ShowPopUp(string token, bool isFollow)
    {
      var layout = new Frame
      {
        WidthRequest = 300,
        HeightRequest = 220,
        OutlineColor = Color.Blue,
        BackgroundColor = Colours.FormBackgroundColour 
      };

      if (isIOS)
      {
        // The frame is narrower on iOS; the horizontal offset computed below uses whichever width
        // is set here.
        layout.WidthRequest = 260;
      }

      var stackLayout = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };
      var shareTypeLayout = new StackLayout
      {
        Orientation = StackOrientation.Horizontal,
        HorizontalOptions = LayoutOptions.FillAndExpand
      };

      string title = "";
      string editLabel = "";
      string buttonText = "";
      // The token is checked first, so any non-empty token produces the Facebook texts whatever
      // isFollow says.
      if (token != "")
      {
        title = "Post to your wall";
        editLabel = "Change/edit your post:";
        buttonText = "Share";
      }
      else if (!isFollow)
      {
        title = "Tweet about ElmeVik";
        editLabel = "Change/edit your tweet:";
        buttonText = "Tweet";
      }
      else
      {
        title = "Follow ElmeVik";
        editLabel = "Hit Confirm to follow ElmeVik";
        buttonText = "Confirm";
        // The follow popup has no editor, so its frame is 40 units shorter than the default 220.
        layout.HeightRequest = 180; 
      }

      stackLayout.Children.Add(
        new Label {
          Text = title,
          VerticalOptions = LayoutOptions.CenterAndExpand,
          Style = Styles.TitleFontLabel
        }
      );

      stackLayout.Children.Add(
        new Label { Text = editLabel }
      );

      var additionalText = new VELNENIXShareEditor
      {                      
        HeightRequest = 80,
        Style = Styles.StandardVELNENIXEntryStyle
      };

      // Only the post and tweet popups get an editable text box; the follow popup shows just its
      // labels and buttons.
      if (!isFollow)
      {
        if (token == "")
        {
          // The tweet is prefilled with the stored share text and the affiliate link on its own
          // line, so the link is part of the editable text.
          additionalText.Text = Settings.TwitterShareText + Environment.NewLine + ViewModel.AffiliateLink;
          // Caps the tweet at 150 characters. Any change that leaves the text longer than 150
          // drops the final character and writes the text back; for example, typing a 151st
          // character removes it again and leaves 150.
          additionalText.TextChanged += (sender, args) =>
          {
            var text = additionalText.Text;
            if (text.Length > 150)
            {          
              text = text.Remove(text.Length - 1);
              additionalText.Text = text;
            }
          };
        }
        else
        {
          // The Facebook text leaves out the link; the link is shown as a separate label below and
          // passed to ExecuteFacebookPost as its own argument.
          additionalText.Text = Settings.FacebookShareText;
        }

        stackLayout.Children.Add(additionalText);
      }

      // For Facebook only, the affiliate link is shown read-only under the editor. On iOS it uses
      // a 14-point font.
      if (token != "")
      {
        Label affiliateLink = new Label { 
          Text = ViewModel.AffiliateLink,
          VerticalOptions = LayoutOptions.StartAndExpand
        };

        if (isIOS)
        {
          affiliateLink.FontSize = 14;
        }

        stackLayout.Children.Add(affiliateLink);
      }

      Button shareBn = new Button
      {
        Text = buttonText,
        Style = Styles.StandardButtonStyle,
        VerticalOptions = LayoutOptions.EndAndExpand,
        WidthRequest = 75,
        MinimumWidthRequest = 75
      };

      // Dismisses the popup and clears popUpShowing before awaiting the post, so the page accepts
      // taps again while the call runs. A non-empty captured token takes the Facebook path;
      // otherwise isFollow chooses between follow and tweet.
      shareBn.Clicked += async (object sender, EventArgs e) =>
      {
        _PopUpLayout.DismissPopup();
        popUpShowing = false;
        if (token != "")
        {
          await ViewModel.ExecuteFacebookPost(token, additionalText.Text, ViewModel.AffiliateLink);
        }
        else
        {
          if (isFollow)
          {
            await ViewModel.ExecuteTwitterFollow(); 
          }
          else
          {
            await ViewModel.ExecuteTwitterShare(additionalText.Text);
          }
        }
      };

      shareTypeLayout.Children.Add(shareBn);

      Button cancelBn = new Button
      {
        Text = "Cancel",
        Style = Styles.EmptyBackgroundButtonStyle,
        VerticalOptions = LayoutOptions.EndAndExpand,
        WidthRequest = 75,
        MinimumWidthRequest = 75
      };

      // Cancel closes the popup without posting. It clears the flag too; otherwise the page's
      // buttons and bonus taps would stay blocked.
      cancelBn.Clicked += (object sender, EventArgs e) =>
      {
        _PopUpLayout.DismissPopup();
        popUpShowing = false;
      };

      shareTypeLayout.Children.Add(cancelBn);
      stackLayout.Children.Add(shareTypeLayout);
        
      // On iOS the content is wrapped in a ScrollView, so content taller than the fixed frame
      // height can be scrolled.
      if (isIOS)
      {
        var scrollView = new ScrollView();
        scrollView.Content = stackLayout;
        layout.Content = scrollView;      
      }
      else
      {
        layout.Content = stackLayout;
      }

      // The display width is in pixels, and dividing by the scale gives layout units. Example:
      // 1080 px at scale 3 is 360 units; with a 300-wide frame, (360 - 300) / 4 gives an x offset
      // of 15.
      var device = XLabs.Ioc.Resolver.Resolve<XLabs.Platform.Device.IDevice>();
      double x = (device.Display.Width / device.Display.Scale - layout.WidthRequest) / 4;

      // The popup is placed 150 units from the top on non-iOS platforms and 75 units on iOS, with
      // no width or height constraint.
      if (!isIOS)
      {
        _PopUpLayout.ShowPopup(layout, Constraint.Constant(x), Constraint.Constant(150), null, null);
      }
      else
      {
        _PopUpLayout.ShowPopup(layout, Constraint.Constant(x), Constraint.Constant(75), null, null);
      }

      // Set only after ShowPopup, so the flag marks a popup that is actually on screen.
      popUpShowing = true;
    }

    /// <summary>
    /// On the first call, builds the full scroll view: account details, a separator, rewards and
    /// bonuses, the social remove buttons and the footer. It places the scroll view inside
    /// _PopUpLayout and makes that the page content. Every call, first or not, then rewrites the
    /// name and e-mail labels from ViewModel.Account, which must already be set.
    /// </summary>
    private void SetupUserInterface()
    {
      if (!IsNotFirst)
      {
        // The build is skipped while a popup is open, but IsNotFirst is still set below either
        // way.
        if (!popUpShowing)
        {
          var scrollContent = new ScrollView();

          StackLayout myAccountLayout = new StackLayout
          {
            BackgroundColor = Colours.AlternateBackgroundColour,
            Spacing = 0
          };

          StackLayout pageLayout = new StackLayout
          {
            StyleId = "myAccountStackLayout",
            BackgroundColor = Colours.BackgroundColour,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Padding = new Thickness(0, 20, 0, 0)
          };

          pageLayout.Children.Add(AccountDetailsLayout());
          pageLayout.Children.Add(new BoxView { 
              BackgroundColor = Colours.CellSeparatorColour, 
              HeightRequest = 0.5, 
              HorizontalOptions = LayoutOptions.FillAndExpand
          });

          StackLayout rewardsAndBonusLayout = new StackLayout {
            Padding = new Thickness(0, 0)
          };

          rewardsAndBonusLayout.Children.Add(RewardsLayout()); 
          rewardsAndBonusLayout.Children.Add(BonusLayout());

          myAccountLayout.Children.Add(pageLayout);
          myAccountLayout.Children.Add(rewardsAndBonusLayout);
          myAccountLayout.Children.Add(SocialLogoutLayout());
          // SocialLogoutLayout leaves both buttons hidden; visibility is then restored below from
          // the credentials actually stored.
          socialLogoutLayout.IsVisible = false;

          // Stored credentials are keyed as "VELNENIX-Facebook" or "VELNENIX-Twitter" plus the
          // user's e-mail. ApplyBonus and the remove buttons use the same keys, so all of them
          // must change together.
          var hasFacebookCredentials = DependencyService.Get<IAccount>().FindCredentials("VELNENIX-Facebook" + Settings.UserEmail);
          var hasTwitterCredentials = DependencyService.Get<IAccount>().FindCredentials("VELNENIX-Twitter" + Settings.UserEmail);

          // The container is shown if either credential exists, and each button only if its own
          // account's credentials exist.
          if (hasFacebookCredentials || hasTwitterCredentials)
          {
            socialLogoutLayout.IsVisible = true;
            if(hasFacebookCredentials)
            {
              fbLogoutBtn.IsVisible = true;
            }

            if (hasTwitterCredentials)
            {
              twitterLogoutBtn.IsVisible = true;
            }
          }
              
          myAccountLayout.Children.Add(BottomLayout());

          scrollContent.Content = myAccountLayout;
          // The scroll view goes inside the popup host and the host becomes the page content,
          // which is the surface ShowPopUp draws on.
          _PopUpLayout.Content = scrollContent;
          Content = _PopUpLayout;
        }

        // Set even when the build was skipped, so later appearances only refresh the labels unless
        // IsNotFirst is reset.
        IsNotFirst = true;
      }

      // Refreshed on every call after the fetch in OnAppearing, so the labels follow the latest
      // account data.
      fullNameLabel.Text = ViewModel.Account.FullName;
      emailLabel.Text = "e: " + ViewModel.Account.Email;
    }

    /// <summary>
    /// Wires the two remove buttons, adds them to the shared container and leaves both hidden; the
    /// caller decides their visibility. Each handler deletes the stored credentials under the same
    /// key ApplyBonus checks, shows a success message and hides its own button. SetupUserInterface
    /// calls this only on the first build.
    /// </summary>
    private View SocialLogoutLayout()
    {
      fbLogoutBtn.BorderColor = Color.Black;
      fbLogoutBtn.TextColor = Color.Black;

      fbLogoutBtn.Clicked += (object sender, EventArgs e) =>
      {
        DependencyService.Get<IAccount>().DeleteCredentials("VELNENIX-Facebook" + Settings.UserEmail);
        DialogService.ShowSuccess("Facebook account Removed From app");
        fbLogoutBtn.IsVisible = false;

        // Example: with both accounts stored, removing Facebook keeps the container visible for
        // the Twitter button; removing Twitter afterwards hides the container.
        if (!twitterLogoutBtn.IsVisible)
        {
          socialLogoutLayout.IsVisible = false;
        }
      };

      fbLogoutBtn.IsVisible = false;
      socialLogoutLayout.Children.Add(fbLogoutBtn);

      twitterLogoutBtn.BorderColor = Color.Black;
      twitterLogoutBtn.TextColor = Color.Black;

      twitterLogoutBtn.Clicked += (object sender, EventArgs e) =>
      {
        DependencyService.Get<IAccount>().DeleteCredentials("VELNENIX-Twitter" + Settings.UserEmail);
        DialogService.ShowSuccess("Twitter account Removed From app");
        twitterLogoutBtn.IsVisible = false;

        if (!fbLogoutBtn.IsVisible)
        {
          socialLogoutLayout.IsVisible = false;
        }
      };

      twitterLogoutBtn.IsVisible = false;
      socialLogoutLayout.Children.Add(twitterLogoutBtn);

      return socialLogoutLayout;
    }

    /// <summary>
    /// Builds the name and e-mail block, an Edit Details button and, on iOS only, an Order History
    /// button. The labels are filled here only when the account values are non-null, and
    /// SetupUserInterface overwrites them afterwards.
    /// </summary>
    private View AccountDetailsLayout()
    {
      StackLayout accountDetails = new StackLayout
      {        
        Orientation = StackOrientation.Vertical,
        Padding = new Thickness(20, 00),
        Spacing = 0
      };

      if (ViewModel.Account.FullName != null)
      {
        fullNameLabel.Text = ViewModel.Account.FullName;
        fullNameLabel.BindingContext = ViewModel.Account.FullName;
      }


      if (ViewModel.Account.Email != null)
      {
        emailLabel.Text = "e: " + ViewModel.Account.Email;
        emailLabel.BindingContext = ViewModel.Account.Email;
      }

      accountDetails.Children.Add(fullNameLabel);
      accountDetails.Children.Add(emailLabel);

      StackLayout buttons = new StackLayout
      {
        Padding = new Thickness(0, 20),
        Spacing = 10,
        Orientation = StackOrientation.Horizontal,
      };

      VELNENIXCurvedButton editBtn = new VELNENIXCurvedButton
      {
        Text = "Edit Details",
        Style = Styles.StandardButtonStyle,
        StyleId = "btnEditDetails",
        HorizontalOptions = LayoutOptions.FillAndExpand
      };

      // Navigation is ignored while a popup is open.
      editBtn.Clicked += (sender, e) => {
        if(!popUpShowing)
        {
          Navigation.PushAsync(new EditDetailsPage());
        }
      };

      buttons.Children.Add(editBtn);

      // The order history button is added only on iOS.
      if (Device.OS == TargetPlatform.iOS)
      {
        VELNENIXCurvedButton historyBtn = new VELNENIXCurvedButton
        {
          Text = Strings.OrderHistory,
          Style = Styles.StandardButtonStyle,
          StyleId = "btnOrderHistory",
          HorizontalOptions = LayoutOptions.FillAndExpand
        };

        historyBtn.Clicked += (sender, e) => {
          if(!popUpShowing)
          {
            Navigation.PushAsync(new OrderHistoryPage());
          }
        };

        buttons.Children.Add(historyBtn);
      }

      accountDetails.Children.Add(buttons);

      return accountDetails;
    }

    /// <summary>
    /// Lays out the star and total points on one side and the "MY REWARDS" title and
    /// available-points text on the other, centred on the alternate background.
    /// </summary>
    private View RewardsLayout()
    {
      StackLayout rewardsLayout = new StackLayout {
        BackgroundColor = Colours.AlternateBackgroundColour,
        Orientation = StackOrientation.Horizontal,
        Padding = new Thickness(20, 40),
        HorizontalOptions = LayoutOptions.CenterAndExpand
      };

      StackLayout pointsLayout = new StackLayout { 
        Orientation = StackOrientation.Vertical,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        Spacing = 10
      };

      var imgStar = new Image { 
        Aspect = Aspect.AspectFit, 
        Source = "star.png", 
        StyleId = "imgStar"
      };

      var rewardsPts = new VELNENIXLabel
      { 
        Text = Convert.ToString(ViewModel.TotalPointsAvailable),
        HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center, 
        Style = Styles.TitleFontVELNENIXLabelOrange,
        StyleId = "lblPoints"
      };

      StackLayout rewardsTextLayout = new StackLayout {
        Orientation = StackOrientation.Vertical
      };

      VELNENIXLabel rewardLabel = new VELNENIXLabel { 
        Text = "MY REWARDS", 
        Style = Styles.TitleFontVELNENIXLabel,
        StyleId = "lblRewardsTitle"
      };

      var availableRewards = new Label { 
        Text = ViewModel.AvailablePointsText,
        Style = Styles.StandardFontLabel,
        StyleId = "lblRewards"  
      };

      pointsLayout.Children.Add(imgStar);
      pointsLayout.Children.Add(rewardsPts);

      rewardsTextLayout.Children.Add(rewardLabel);
      rewardsTextLayout.Children.Add(availableRewards);

      rewardsLayout.Children.Add(pointsLayout);
      rewardsLayout.Children.Add(rewardsTextLayout);

      rewardsLayout.Spacing = 20;

      return rewardsLayout;
    }

    /// <summary>
    /// Builds the "EARN REWARDS" header with a two-unit line on each side. Below it comes one row
    /// per bonus from BonusInnerLayout, or the all-earned message.
    /// </summary>
    private View BonusLayout()
    {
      StackLayout mainLayout = new StackLayout
      {
        BackgroundColor = Colours.BackgroundColour
      };

      mainLayout.Children.Add(new BoxView { Color = Colours.CellSeparatorColour, HeightRequest = 0.5 });

      StackLayout rewardsLayout = new StackLayout {
        BackgroundColor = Colours.BackgroundColour,
        Orientation = StackOrientation.Vertical,
        Padding = new Thickness(20, 40, 20, 20),
        Spacing = 20
      };

      StackLayout stackLayout = new StackLayout {
        Orientation = StackOrientation.Horizontal,
        HorizontalOptions = LayoutOptions.Center,
        VerticalOptions = LayoutOptions.Center
      };

      StackLayout leftLineLayout = new StackLayout {
        Orientation = StackOrientation.Vertical,
        HorizontalOptions = LayoutOptions.Center,
        VerticalOptions = LayoutOptions.Center
      };

      leftLineLayout.Children.Add(new BoxView { Color = Colours.AttentionButtonBackgroundColour, HeightRequest = 2 });
      stackLayout.Children.Add(leftLineLayout);

      stackLayout.Children.Add(
        new VELNENIXLabel { 
          Text = "EARN REWARDS", 
          Style = Styles.TitleFontVELNENIXLabel,
          StyleId = "lblTrackingTitle"
        });

      StackLayout rightLineLayout = new StackLayout {
        Orientation = StackOrientation.Vertical,
        HorizontalOptions = LayoutOptions.Center,
        VerticalOptions = LayoutOptions.Center
      };
        
      rightLineLayout.Children.Add(new BoxView { Color = Colours.AttentionButtonBackgroundColour, HeightRequest = 2 });
      stackLayout.Children.Add(rightLineLayout);
      rewardsLayout.Children.Add(stackLayout);

      // A null or empty list shows the all-earned message. ReviewShare bonuses never get a row,
      // so a list holding only those shows neither rows nor the message.
      if (ViewModel.AvailableBonuses != null && ViewModel.AvailableBonuses.Count > 0)
      {
        // Rows appear in the order of AvailableBonuses.
        foreach (Bonus bonus in ViewModel.AvailableBonuses)
        {
          if (bonus.Type != BonusType.ReviewShare)
          {
            rewardsLayout.Children.Add(BonusInnerLayout(bonus));
          }
        }
      }
      else
      {
        VELNENIXBoldLabel rewardsEarned = new VELNENIXBoldLabel {
          HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
          Text = "You've earned all your rewards",
          Style = Styles.StandardFontLabelBoldOrange,
          StyleId = "lblEarned"
        };

        rewardsLayout.Children.Add(rewardsEarned);
      }
        
      mainLayout.Children.Add(rewardsLayout);

      return mainLayout;
    }

    /// <summary>
    /// Builds one tappable bonus row from four parts: the description on top (innerStack), the icon
    /// with points beside it (bonusLayout), an empty spacer (innerStack2) and a separator line
    /// (barLayout). The parts are added to box first and filled in place by the switch afterwards.
    /// Tapping anywhere in the box runs ApplyBonus for the bonus's type.
    /// </summary>
    private View BonusInnerLayout(Bonus bonus)
    {
      StackLayout box = new StackLayout {
        Orientation = StackOrientation.Vertical,
        VerticalOptions = LayoutOptions.FillAndExpand,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        Spacing = 10
      };

      StackLayout bonusLayout = new StackLayout
      {
        Orientation = StackOrientation.Horizontal,
        Spacing = 10,
        HorizontalOptions = LayoutOptions.CenterAndExpand,
        VerticalOptions = LayoutOptions.FillAndExpand
      };

      StackLayout stackLayout = new StackLayout
      {
        Orientation = StackOrientation.Horizontal,
        VerticalOptions = LayoutOptions.EndAndExpand,
        Spacing = 0
      };

      VELNENIXLabel ptsLabel = new VELNENIXLabel
      { 
        Text = "PTS", 
        Style = Styles.TitleFontVELNENIXLabelBlue,
        VerticalTextAlignment = TextAlignment.End 
      };
        
      StackLayout innerStack = new StackLayout
      {
        Padding = new Thickness(0, 0, 0, 10)
      };

      StackLayout innerStack2 = new StackLayout
      {
        Spacing = 0
      };

      StackLayout barLayout = new StackLayout
      {
        Padding = new Thickness(20, 0, 20, 0)
      };

      barLayout.Children.Add(new BoxView
      {
        Color = Colours.CellSeparatorColour,
        HeightRequest = 1,
      });
        
      box.Children.Add(innerStack);
      box.Children.Add(bonusLayout);
      box.Children.Add(innerStack2);
      box.Children.Add(barLayout);

      // FacebookShare, TwitterFollow and TwitterShare switch to a no-points description, and leave
      // out the number and "PTS", when Points is 0. FacebookLike always shows its points. Any
      // other type returns null.
      switch (bonus.Type)
      {
        case BonusType.FacebookShare:
        {
          VELNENIXBoldLabel desc = new VELNENIXBoldLabel 
          { 
            Text = Strings.FacebookShare, 
            Style = Styles.StandardFontLabelBoldOrange,
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            StyleId = "lblFacebookShare"
          };

          if (bonus.Points == 0)
          {
            desc.Text = Strings.FacebookShareNoPoints;
          }
            
          Image image = new Image { 
            Aspect = Aspect.AspectFit, 
            Source = "facebook.png", 
            StyleId = "imgFacebookShare"
          };

          // On iOS the icon is pinned to the top of its row.
          if (isIOS)
          {
            image.VerticalOptions = LayoutOptions.Start;
          }

          VELNENIXLabel pts = new VELNENIXLabel
          { 
            Text = bonus.Points.ToString(), 
            Style = Styles.TitleFontVELNENIXLabelBlue,
            VerticalTextAlignment = TextAlignment.End,
            StyleId = "lblFBShare"
          };
            
          bonusLayout.Children.Add(image);

          // Example: Points 25 shows "25" followed by "PTS"; Points 0 shows only the icon and the
          // no-points description.
          if (bonus.Points != 0)
          {
            stackLayout.Children.Add(pts);
            stackLayout.Children.Add(ptsLabel);
          }

          bonusLayout.Children.Add(stackLayout);
          innerStack.Children.Add(desc);

          // The recognizer sits on the whole box, so a tap on the description, icon or spacer all
          // start the flow.
          var fbTap = new TapGestureRecognizer();
          fbTap.Tapped += async (object sender, EventArgs e) => { await ApplyBonus(BonusType.FacebookShare); };
          box.GestureRecognizers.Add(fbTap);

          return box;
        }

        case BonusType.FacebookLike:
        {
          VELNENIXBoldLabel desc = new VELNENIXBoldLabel
          { 
            Text = Strings.FacebookLike, 
            Style = Styles.StandardFontLabelBoldOrange,
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            StyleId = "lblFacebookLike"
          };
            
          Image image = new Image { 
            Aspect = Aspect.AspectFit, 
            Source = "facebook.png", 
            StyleId = "imgFacebookLike"
          };

          if (isIOS)
          {
            image.VerticalOptions = LayoutOptions.Start;
          }

          VELNENIXLabel pts = new VELNENIXLabel
          { 
            Text = bonus.Points.ToString(), 
            Style = Styles.TitleFontVELNENIXLabelBlue,
            VerticalTextAlignment = TextAlignment.End
          };
            
          bonusLayout.Children.Add(image);
          stackLayout.Children.Add(pts);
          stackLayout.Children.Add(ptsLabel);
          bonusLayout.Children.Add(stackLayout);
          innerStack.Children.Add(desc);

          //LIKE TAP
          var likeTap = new TapGestureRecognizer();
          likeTap.Tapped += async (object sender, EventArgs e) => { await ApplyBonus(BonusType.FacebookLike); };
          box.GestureRecognizers.Add(likeTap);

          return box;
        }

        case BonusType.TwitterFollow:
        {
          VELNENIXBoldLabel desc = new VELNENIXBoldLabel
          { 
            Text = Strings.TwitterFollow, 
            Style = Styles.StandardFontLabelBoldOrange,
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            StyleId = "lblTwitterFollow"
          };

          if (bonus.Points == 0)
          {
            desc.Text = Strings.TwitterFollowNoPoints;
          }
            
          Image image = new Image { 
            Aspect = Aspect.AspectFit, 
            Source = "twitter.png", 
            StyleId = "imgTwitterFollow"
          };

          if (isIOS)
          {
            image.VerticalOptions = LayoutOptions.Start;
          }

          VELNENIXLabel pts = new VELNENIXLabel
          {
            Text = bonus.Points.ToString(),
            Style = Styles.TitleFontVELNENIXLabelBlue,
            VerticalTextAlignment = TextAlignment.End,
            StyleId = "lblTwitterFollowPts"
          };

          bonusLayout.Children.Add(image);

          if (bonus.Points != 0)
          {
            stackLayout.Children.Add(pts);
            stackLayout.Children.Add(ptsLabel);
          }

          bonusLayout.Children.Add(stackLayout);
          innerStack.Children.Add(desc);

          var twitterTap = new TapGestureRecognizer();
          twitterTap.Tapped += async (object sender, EventArgs e) => { await ApplyBonus(BonusType.TwitterFollow); };
          box.GestureRecognizers.Add(twitterTap);

          return box;
        }

        case BonusType.TwitterShare:
        {
          VELNENIXBoldLabel desc = new VELNENIXBoldLabel
          { 
            Text = Strings.TwitterShare, 
            Style = Styles.StandardFontLabelBoldOrange,
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            StyleId = "lblTwitterShare"
          };

          if (bonus.Points == 0)
          {
            desc.Text = Strings.TwitterShareNoPoints;
          }

          Image image = new Image { 
            Aspect = Aspect.AspectFit, 
            Source = "twitter.png", 
            StyleId = "imgTwitterShare"
          };

          if (isIOS)
          {
            image.VerticalOptions = LayoutOptions.Start;
          }

          VELNENIXLabel pts = new VELNENIXLabel
          {
            Text = bonus.Points.ToString(),
            Style = Styles.TitleFontVELNENIXLabelBlue,
            VerticalTextAlignment = TextAlignment.End,
            StyleId = "lblTwitterShare"
          };

          bonusLayout.Children.Add(image);

          if (bonus.Points != 0)
          {
            stackLayout.Children.Add(pts);
            stackLayout.Children.Add(ptsLabel);
          }

          bonusLayout.Children.Add(stackLayout);
          innerStack.Children.Add(desc);

          var twitterTap = new TapGestureRecognizer();
          twitterTap.Tapped += async (object sender, EventArgs e) => { await ApplyBonus(BonusType.TwitterShare); };
          box.GestureRecognizers.Add(twitterTap);

          return box;
        }
        default:
          return null;
      }
    }

    /// <summary>
    /// Footer showing the version number reported by the platform service and the phone number,
    /// centred in a 10-point label.
    /// </summary>
    private View BottomLayout()
    {
      StackLayout bottomLayout = new StackLayout
      {
        BackgroundColor = Colours.BackgroundColour,
        Orientation = StackOrientation.Vertical,
        Padding = new Thickness(20),
        VerticalOptions = LayoutOptions.EndAndExpand,
        HorizontalOptions = LayoutOptions.FillAndExpand
      };

      bottomLayout.Children.Add(new Label { 
        Text = "Version: " + DependencyService.Get<IVersionNumber>().GetVersionNumber() + " | ElmeVik: " + Strings.ElmeVikPhoneNumber,
        FontSize = 10,
        HorizontalOptions = LayoutOptions.Center,
        StyleId = "lblVersion"
      });

      return bottomLayout;
    }


    /// <summary>
    /// Runs the bonus flow for a tapped row and does nothing while a popup is open. If the shared
    /// App account is missing, or no credentials are stored under this user's key, it pushes the
    /// login page and waits for a settled account. The final status then decides: "user cancelled"
    /// clears the saved account, "error" shows an error and clears it, and any other status opens
    /// the popup and reveals the matching remove button.
    /// </summary>
    async Task ApplyBonus(BonusType bonusType)
    {
      if (!popUpShowing)
      {      
        if (bonusType == BonusType.FacebookLike || bonusType == BonusType.FacebookShare)
        {
          // Uses the same key as SetupUserInterface and the Facebook remove button.
          var hasFacebookCredentials = DependencyService.Get<IAccount>().FindCredentials("VELNENIX-Facebook" + Settings.UserEmail);

          if (App.FacebookAccount == null || !hasFacebookCredentials)
      {
            await Navigation.PushAsync(new LoginPage());
      
            // The loop ends only once an account exists whose status is not "processing". Each
            // pass awaits 25 ms, so the UI thread keeps running while the login page works.
            while (App.FacebookAccount == null || App.FacebookAccount.Status == "processing")
            {
        await Task.Delay(25);
            }

            // Pops the login page on every platform except iOS; on iOS only the "success existing"
            // status pops it here.
            if (!isIOS || App.FacebookAccount.Status == "success existing")
            {
              await Navigation.PopAsync();
            }
          }

          // Also reached when an account and credentials already existed; in that case the
          // existing App.FacebookAccount status decides the outcome.
          if(App.FacebookAccount.Status != "user cancelled")
          {
            if(App.FacebookAccount.Status != "error")
            {
              // The access token makes ShowPopUp build the Facebook post popup. The remove button
              // is shown at once, without rechecking the stored credentials.
              await ShowPopUp(App.FacebookAccount.AccessToken, false);
              socialLogoutLayout.IsVisible = true;
              fbLogoutBtn.IsVisible = true;
            }
            else
            {
              DialogService.ShowError(Strings.ErrorOccurred);
              // Clearing the saved account means the null check above sends the next Facebook tap
              // through login again.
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
          var hasTwitterCredentials = DependencyService.Get<IAccount>().FindCredentials("VELNENIX-Twitter" + Settings.UserEmail);

          // Same check as the Facebook branch, using the Twitter key and App.TwitterAccount.
          if (App.TwitterAccount == null || !hasTwitterCredentials)
          {
            await Navigation.PushAsync(new TwitterLoginPage());

            while (App.TwitterAccount == null || App.TwitterAccount.Status == "processing")
            {
              await Task.Delay(25);
            } 

            if (!isIOS || App.TwitterAccount.Status == "success existing")
            {
              await Navigation.PopAsync();
            }
          }

          if (App.TwitterAccount.Status != "user cancelled")
          {
            if (App.TwitterAccount.Status != "error")
            {
              // An empty token with isFollow true gives the follow popup; with false it gives the
              // tweet popup.
              if (bonusType == BonusType.TwitterFollow)
              {
                await ShowPopUp("", true);
              }
              else if (bonusType == BonusType.TwitterShare)
              {
                await ShowPopUp("", false);
              }

              socialLogoutLayout.IsVisible = true;
              twitterLogoutBtn.IsVisible = true;
            }
            else
            {
              DialogService.ShowError(Strings.ErrorOccurred);
              // Clearing the saved Twitter account sends the next Twitter tap through the login
              // page again.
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
  }
}
