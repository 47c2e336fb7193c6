using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]

namespace VELNENIX
{
    using System;
    using Acr.UserDialogs;

    public partial class App : Application
    {
        public const string NativeNavigationMessage = "Forms2Native.NativeNavigationMessage";
        private static readonly object _SyncRoot = new object();
        private static volatile App _Instance;

        public App()
        {
            this.InitializeComponent();
            
            // Sets up the first screen. Returning users get the main UI; everyone else gets the
            // landing page.
            if( AccountService.Instance.ReadyToSignIn )
            {
                //.........................
                // Bug in 2.2.0-pre3
                // When an Android app is launched with a previous signed in session
                // and promptedPasswordOnce is still false, AccounService.Login()
                // fails to launch the FB login page.
                //.........................
                if (Device.OS == TargetPlatform.Android)
                     AndroidSignIn();
                
                FetchMainUI(Settings.ActivePage);
            }
            else
            {
                MainPage = new NavigationPage(new LandingPage()) { Style = Styles.StandardNavPageStyle };
            }

            //.........................
            // Bug in 2.2.0-pre3
            // GC.Collect(0) on android allows the app to exit gracefully.
            //.........................
            System.GC.Collect (0);
        }

        private async void AndroidSignIn ()
        {
          // The constructor does not wait for this, so FetchMainUI runs while the login may still
          // be in progress.
          await AccountService.Instance.Login ();
        }

        public static void FetchMainUI(CurrentPageEnum pageToLoad)
        {
            //.........................
            // Bug in 2.2.0-pre3
            // MasterDetail is used on Android, because of the bug where loading
            // SendBagSite() goes back to Home page.
            //.........................
            if (Device.OS == TargetPlatform.Android)
                Application.Current.MainPage = new MasterDetail(pageToLoad);
            else
            {
                // On this path the tab is picked from Settings.ActivePage, not from pageToLoad.
                // Only the Android MasterDetail path uses pageToLoad. It is read before the tab pages
                // are built, as their constructors reset it.
                var activePage = Settings.ActivePage;
                Application.Current.MainPage = FetchTabbedMainUI();
                
                // Complete Bug in Forms 2.2.0-pre3 
                // Since Facebook delivers success and failures in an unpredictable side thread,
                // Navigating to another Page on call back while another UI operation is running,
                // results in a blank page when done with the UI operation, until it is refreshed
                // by user. To get around this problem, the ShareUsPage is viewed, before being
                // replaced by the HomePage. Never ever launch the new page inside the success/fail
                // code.
                if (activePage == CurrentPageEnum.ShareUs)
                {
                    Device.BeginInvokeOnMainThread(() => 
                    {
                        var tabbedPage = Application.Current.MainPage as TabbedPage;
                        // Children[1] is the Share Us tab only because of the order of the
                        // Children.Add calls in FetchTabbedMainUI. Reordering those calls changes
                        // which tab opens here and in ChangeMainUI.
                        tabbedPage.CurrentPage = tabbedPage.Children[1];
                    });
                    // This is reset as soon as the tab switch is queued, before it runs, so a
                    // later call does not switch to Share Us again.
                    Settings.ActivePage = CurrentPageEnum.Home;
                }
            }
        }

        public static void ChangeMainUI(CurrentPageEnum pageToLoad)
        {
            // For ShareUs and ViewSite this only switches tabs on the current page and ignores
            // pageToLoad, when MainPage is the TabbedPage; else (Android) FetchMainUI builds it.
            if (Settings.ActivePage == CurrentPageEnum.ShareUs && Application.Current.MainPage is TabbedPage)
            {
                Device.BeginInvokeOnMainThread(() => 
                {
                    var tabbedPage = Application.Current.MainPage as TabbedPage;
                    tabbedPage.CurrentPage = tabbedPage.Children[1];
                });
                Settings.ActivePage = CurrentPageEnum.Home;
            }
            else if (Settings.ActivePage == CurrentPageEnum.ViewSite && Application.Current.MainPage is TabbedPage)
            {
                Device.BeginInvokeOnMainThread(() => 
                {
                    var tabbedPage = Application.Current.MainPage as TabbedPage;
                    // Index 2 is Send a Bag, given the add order in FetchTabbedMainUI.
                    tabbedPage.CurrentPage = tabbedPage.Children[2];
                });
                Settings.ActivePage = CurrentPageEnum.Home;
            }
            else
                FetchMainUI(pageToLoad);
        }
        
        private static TabbedPage FetchTabbedMainUI ()
        {
            var navPageHome = new NavigationPage(new HomePage())
            {
                Title = "My Bags",
                Style = Styles.StandardNavPageStyle,
                StyleId = "navMyBags"
            };
            var navPageShareUs = new NavigationPage ( new ShareUsPage () )
            {
                Title = "Share Us",
                Style = Styles.StandardNavPageStyle,
                StyleId = "navShareUs"
            };
            var navPageSendABag = new NavigationPage(new ElmeVikSitePage())
            {
                Title = "Send a Bag",
                Style = Styles.StandardNavPageStyle,
                StyleId = "navSendABag"
            };
            var navPageContactUs = new NavigationPage(new ContactUsPage())
            {
                Title = "Contact Us",
                Style = Styles.StandardNavPageStyle,
                StyleId = "navContactUs"
            };
            var navPageMyAccount = new NavigationPage ( new MyAccountPage () )
            {
                Title = "My Account",
                Style = Styles.StandardNavPageStyle,
                StyleId = "navMyAccount"
            };

            // Tab icons are set only on iOS. Other platforms show just the titles.
            if ( Device.OS == TargetPlatform.iOS)
            {
                navPageHome.Icon = "bag.png";
                navPageShareUs.Icon = "share.png";
                navPageSendABag.Icon = "sendBag.png";
                navPageContactUs.Icon = "contact.png";
                navPageMyAccount.Icon = "account.png";
            }

            // The order of the adds below fixes the tab indexes that FetchMainUI and ChangeMainUI
            // use.
            var mainTabbedPage = new TabbedPage();
            mainTabbedPage.Children.Add(navPageHome);
            mainTabbedPage.Children.Add (navPageShareUs);
            mainTabbedPage.Children.Add(navPageSendABag);
            mainTabbedPage.Children.Add(navPageContactUs);
            mainTabbedPage.Children.Add(navPageMyAccount);

            return mainTabbedPage;
        }

        public OAuthSettings OAuthSettings { get; private set; }

        public static  App Instance 
        {
            get 
            {
                // Double-checked lock. The volatile field lets the outer check skip the lock once
                // the instance exists.
                if (_Instance == null) 
                {
                    lock (_SyncRoot) 
                    {
                        if (_Instance == null)
                        {
                            _Instance = new App ();
                            // OAuthSettings is set only on the instance built here. An App created
                            // any other way keeps it null.
                            _Instance.OAuthSettings =  new OAuthSettings(Settings.FacebookAppID, "publish_actions",
                                                                         "https://m.facebook.com/dialog/oauth/",
                                                                         "http://www.facebook.com/connect/login_success.html");
                        }
                    }
                }
                return _Instance;
            }
        }

        /// <summary>
        /// This sign-in state and the device token are static fields kept only in memory. Each save
        /// replaces the last value.
        /// </summary>
        private static bool _LikedOnFacebook;
        
        public static bool LikedOnFacebook
        {
            get
            {
                return _LikedOnFacebook;
            }
        }

        private static string _FacebookToken;

        public static string FacebookToken
        {
            get
            {
                return _FacebookToken;
            }
        }

        public void SaveToken (string token)
        {
            _FacebookToken = token;
            // Subscribers to "Authenticated" get this after a Facebook token or a Twitter account
            // is saved. SaveFacebookAccount does not send it.
            MessagingCenter.Send (this, "Authenticated");
        }

        public void SetLiked ()
        {
            _LikedOnFacebook = true;
        }

        private static TwitterAccount _TwitterAccount;

        public static TwitterAccount TwitterAccount
        {
            get
            {
                return _TwitterAccount;
            }
        }

        private static FacebookAccount _FacebookAccount;

        public static FacebookAccount FacebookAccount
        {
            get
            {
                return _FacebookAccount;
            }
        }

        public void SaveTwitterAccount(TwitterAccount account)
        {
            _TwitterAccount = account;
            MessagingCenter.Send (this, "Authenticated");
        }

        public void SaveFacebookAccount(FacebookAccount account)
        {
            _FacebookAccount = account;
        }

        public static Action<string> PostSuccessFacebookAction { get; set; }
        public static Action<string> PostSuccessTwitterAction { get; set; }

        private static string _DeviceToken;

        public static string DeviceToken
        {
            get
            {
                return _DeviceToken;
            }
        }

        public void SaveDeviceToken(string deviceToken)
        {
            _DeviceToken = deviceToken;
            Keys.DeviceToken = deviceToken;
        }

        protected override  void OnResume ()
        {
          // The UI is rebuilt on Home only if the detail page was showing when the app resumed.
          // Any other page is left as it was.
          if ( Settings.ActivePage == CurrentPageEnum.HomeDetailPage )
            FetchMainUI (CurrentPageEnum.Home);
        }
    }
}
