/*
 * Drives the home screen: it keeps the user's current orders, account and reward bonuses, and runs
 * the social actions that earn bonuses. The AccountService and OrderService singletons are the
 * data holders. Each fetch method asks a service to load data, checks the boolean it returns, and
 * then reads the loaded values from that service's properties into bindable properties. Each
 * public async operation is guarded by the shared IsBusy flag from BaseViewModel, so only one of
 * them runs at a time and overlapping calls are dropped. The Facebook and Twitter actions chain
 * into ExecutableApplyBonusCommand after a successful post or follow.
 */
using ElmeVik.ApiService;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace VELNENIX
{
    public class HomeViewModel : BaseViewModel
    {
        AccountService accountService;

        OrderService orderService;

        ICollection<JourneyDetail> currentOrders;
        Command fetchCurrentOrdersCommand;
        Account account;
        int totalPointsAvailable;
        string availablePointsText;
        string affiliateLink;
        ICollection<Bonus> availableBonuses;
        Command fetchAvailableBonusesCommand;
        Image frontImage;
        Image rearImage;
        Image rearImage2;
        Image rearImage3;
        Image rearImage4;
        bool isIOS;
        /// <summary>
        /// Public and set to true in the constructor; nothing shown here changes it.
        /// </summary>
        public bool IsFirst;
        private bool fbInstalled;
        VELNENIXPopupLayout _PopUpLayout;
        bool popUpShowing;
        bool permanentRun;

        /// <summary>
        /// Seeds CurrentOrders and Account from whatever the singletons already hold, so the screen
        /// shows cached data before any fetch runs.
        /// </summary>
        public HomeViewModel()
        {
            accountService = AccountService.Instance;
            orderService = OrderService.Instance;

            frontImage = new Image { Source = "plane.png" };

            rearImage = new Image
            {
                Source = "cloud1.png",
                IsVisible = false
            };

            rearImage2 = new Image
            {
                Source = "cloud2.png",
                IsVisible = false
            };

            rearImage3 = new Image
            {
                Source = "cloud1.png",
                IsVisible = false
            };

            rearImage4 = new Image
            {
                Source = "cloud2.png",
                IsVisible = false
            };

            isIOS = Device.OnPlatform(iOS: true, Android: false, WinPhone: false);

            IsFirst = true;
            fbInstalled = true;

            _PopUpLayout = new VELNENIXPopupLayout();
            permanentRun = true;

            // The field is set directly to avoid a change notification during construction.
            currentOrders = orderService.CurrentOrders;

            this.Account = accountService.Account;
        }

        public ICollection<JourneyDetail> CurrentOrders
        {
            get { return currentOrders; }
            set { currentOrders = value; OnPropertyChanged("CurrentOrders"); }
        }

        public Command FetchCurrentOrdersCommand
        {
            get
            {
                // The command is created lazily and cached, the same way as
                // FetchAvailableBonusesCommand below.
                return fetchCurrentOrdersCommand ??
                       (fetchCurrentOrdersCommand = new Command(async () => await ExecuteFetchCurrentOrdersCommand()));
            }
        }

        public Account Account
        {
            get
            {
                return account;
            }

            set
            {
                account = value;
                OnPropertyChanged("Account");
            }
        }

        public int TotalPointsAvailable
        {
            get { return totalPointsAvailable; }
            set { totalPointsAvailable = value; OnPropertyChanged("TotalPointsAvailable"); }
        }

        public string AvailablePointsText
        {
            get
            {
                return availablePointsText;
            }

            set
            {
                availablePointsText = value;
                OnPropertyChanged("AvailablePointsText");
            }
        }

        public string AffiliateLink
        {
            get { return affiliateLink; }
            set { affiliateLink = value; OnPropertyChanged("AffiliateLink"); }
        }

        public ICollection<Bonus> AvailableBonuses
        {
            get { return availableBonuses; }
            set { availableBonuses = value; OnPropertyChanged("AvailableBonuses"); }
        }

        public Command FetchAvailableBonusesCommand
        {
            get
            {
                return fetchAvailableBonusesCommand ??
                       (fetchAvailableBonusesCommand = new Command(async () => await ExecutableFetchAvailableBonusesCommand()));
            }
        }



        /// <summary>
        /// Reloads current orders through OrderService and republishes them. It shows a loading
        /// indicator and an error dialog on failure or when offline.
        /// </summary>
        public async Task ExecuteFetchCurrentOrdersCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                DialogService.ShowLoading(Strings.LoadingOrders);

                var isConnected = await ConnectivityService.IsConnected();

                if (isConnected)
                {
                    var result = await FetchCurrentOrders();

                    // Hidden before the result is inspected, so that the error dialog in the else
                    // branch does not appear under the loader.
                    DialogService.HideLoading();

                    if (result)
                    {
                        // The service's collection is read only after GetCurrentOrders reports
                        // success. On failure the previous CurrentOrders stays bound.
                        CurrentOrders = orderService.CurrentOrders;
                    }
                    else DialogService.ShowError(Strings.ErrorOccurred);
                }
                else
                {
                    DialogService.HideLoading();
                    DialogService.ShowError(Strings.NoInternetConnection);
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DialogService.HideLoading();
                DialogService.ShowError(Strings.ErrorOccurred);
            }
            finally
            {
                IsBusy = false;
            }
        }
 

        private async Task<bool> FetchCurrentOrders()
        {
            return await orderService.GetCurrentOrders();
        }

        /// <summary>
        /// Unlike the other fetches, this one shows no loading indicator, and an exception is only
        /// reported, without any dialog.
        /// </summary>
        public async Task ExecutableFetchAccountCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                var isConnected = await ConnectivityService.IsConnected();

                if (isConnected)
                {
                    var result = await FetchAccount();

                    // result comes from FetchAccount, which is true exactly when the service
                    // returned a non-null account.
                    if (result == true)
                    {
                        Account = accountService.Account;
                    }
                    else DialogService.ShowError(Strings.ErrorOccurred);
                }
                else DialogService.ShowError(Strings.NoInternetConnection);
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Loads reward data through AccountService.GetRewards and fills AvailableBonuses,
        /// TotalPointsAvailable, AffiliateLink and the summary text from RewardsResponse.
        /// </summary>
        public async Task ExecutableFetchAvailableBonusesCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                DialogService.ShowLoading(Strings.GettingBonuses); ;

                var isConnected = await ConnectivityService.IsConnected();

                if (isConnected)
                {
                    var result = await FetchAvailableBonuses();

                    // Hidden before either outcome is shown, so the error dialog below appears on
                    // its own.
                    DialogService.HideLoading();

                    if (result == true)
                    {
                        AvailableBonuses = accountService.RewardsResponse.AvailableBonuses;
                        TotalPointsAvailable = accountService.RewardsResponse.TotalPointsAvailable;
                        AffiliateLink = accountService.RewardsResponse.AffiliateUrl;



                        // The currency symbol comes from the device's current region, not from the
                        // reward data.
                        var currencySymbol = RegionInfo.CurrentRegion.CurrencySymbol;

                        // Zero points gets a fixed message. Otherwise the value is formatted with
                        // "#.##": for 150 points worth 1.50 in a region using £, this gives
                        // "You’ve earned 150pts worth £1.5 off your next order". Because of that
                        // format, a value of 0.5 renders as ".5".
                        if (TotalPointsAvailable == 0)
                        {
                            AvailablePointsText = "You haven't earned any points yet";

                        }
                        else AvailablePointsText = $"You’ve earned {TotalPointsAvailable}pts worth {currencySymbol}{accountService.RewardsResponse.AvailablePointsValue.ToString("#.##")} off your next order";
                    }
                    else DialogService.ShowError(Strings.ErrorOccurred);
                }
                else
                {
                    DialogService.HideLoading();
                    DialogService.ShowError(Strings.NoInternetConnection);
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DialogService.HideLoading();
                DialogService.ShowError(Strings.ErrorOccurred);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Asks AccountService to apply a bonus of the given type. It shows no loading or success
        /// dialog; only the offline case produces a message, and an exception is only reported.
        /// </summary>
        public async Task ExecutableApplyBonusCommand(BonusType bonusType)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                var isConnected = await ConnectivityService.IsConnected();

                if (isConnected)
                {
                    // The boolean from ApplyBonus is awaited and then dropped, so no result is
                    // passed back to the caller.
                    await ApplyBonus(bonusType);
                }
                else DialogService.ShowError(Strings.NoInternetConnection);
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task<bool> ApplyBonus(BonusType bonusType)
        {
            return await accountService.ApplyBonus(bonusType);
        }

        private async Task<bool> FetchAvailableBonuses()
        {
            return await accountService.GetRewards();
        }

        /// <summary>
        /// Stores the fetched account on the service itself, so other readers of
        /// accountService.Account see it too, and treats a null account as failure.
        /// </summary>
        private async Task<bool> FetchAccount()
        {
            accountService.Account = await accountService.GetAccount();
            return accountService.Account != null;
        }

        /// <summary>
        /// Posts to Facebook through AccountService with the caller's token, extra text and link,
        /// then claims the FacebookShare bonus if the post succeeded.
        /// </summary>
        public async Task ExecuteFacebookPost(string token, string additionalText, string affiliateLink)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                var isConnected = await ConnectivityService.IsConnected();

                if (isConnected)
                {
                    // The success message is shown before the post is sent, so it appears even
                    // when the post then fails.
                    DialogService.ShowSuccess(Strings.SharingMessage);

                    var result = await accountService.FacebookPost(token, additionalText, affiliateLink);

                    if (result)
                    {
                        // ExecutableApplyBonusCommand returns at once while IsBusy is true.
                        // Clearing the flag first is what lets the bonus request run.
                        IsBusy = false;
                        await ExecutableApplyBonusCommand(BonusType.FacebookShare);
                    }
                    else
                    {
                        DialogService.ShowError(Strings.FacebookPostError);
                    }
                }
                else DialogService.ShowError(Strings.NoInternetConnection);
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
            }
            finally
            {
                // Resets the flag again after the chained bonus call has finished, or after an
                // error or offline path.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Same sequence as ExecuteFacebookPost: after a successful follow through AccountService,
        /// it claims the TwitterFollow bonus.
        /// </summary>
        public async Task ExecuteTwitterFollow()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {

                var isConnected = await ConnectivityService.IsConnected();

                if (isConnected)
                {
                    DialogService.ShowSuccess(Strings.FollowMessage);

                    var result = await accountService.TwitterFollow();

                    if (result)
                    {
                        // Cleared so the chained ExecutableApplyBonusCommand does not see the busy
                        // flag and return without applying the bonus.
                        IsBusy = false;
                        await ExecutableApplyBonusCommand(BonusType.TwitterFollow);
                    }
                    else
                    {
                        DialogService.ShowError(Strings.FollowError);
                    }
                }
                else DialogService.ShowError(Strings.NoInternetConnection);
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Sends the given tweet text through AccountService and, on success, claims the
        /// TwitterShare bonus; the flag handling is the same as in the other social actions.
        /// </summary>
        public async Task ExecuteTwitterShare(string tweetText)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                var isConnected = await ConnectivityService.IsConnected();

                if (isConnected)
                {
                    DialogService.ShowSuccess(Strings.SharingMessage);

                    var result = await accountService.TwitterShare(tweetText);

                    if (result)
                    {
                        // As in the other social actions, IsBusy is released before the chained
                        // bonus call so its busy guard lets it through.
                        IsBusy = false;
                        await ExecutableApplyBonusCommand(BonusType.TwitterShare);
                    }
                    else
                    {
                        DialogService.ShowError(Strings.TweetError);
                    }
                }
                else DialogService.ShowError(Strings.NoInternetConnection);
            }
            catch (Exception ex)
            {
                // An exception is only reported; no error dialog is shown, although the sharing
                // message may already be on screen.
                Xamarin.Insights.Report(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
