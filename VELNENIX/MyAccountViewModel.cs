/*
 * Exposes account details and rewards data from the shared AccountService singleton as bindable
 * properties, and runs the account, rewards and bonus actions for the page. Each action checks
 * connectivity first and then calls the service. On success it copies the service's cached results
 * into properties that raise change notifications. Failures are shown in dialogs, and exceptions
 * are reported to Insights. The inherited IsBusy flag makes the fetch and apply methods drop any
 * call made while it is set. The social methods clear that flag before chaining into the bonus
 * claim.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElmeVik.ApiService;
using Xamarin.Forms;
using Xamarin;

namespace VELNENIX
{
    public class MyAccountViewModel : BaseViewModel
    {
        Account account;
        /// <summary>
        /// Every setter raises OnPropertyChanged with a literal name, which must match the property
        /// name exactly for bound views to refresh.
        /// </summary>
        public Account Account
        {
            get { return account; }
            set { account = value; OnPropertyChanged("Account"); }
        }

        int totalPointsAvailable;
        public int TotalPointsAvailable
        {
            get { return totalPointsAvailable; }
            set { totalPointsAvailable = value; OnPropertyChanged("TotalPointsAvailable"); }
        }

        string availablePointsText;
        public string AvailablePointsText
        {
            get { return availablePointsText; }
            set { availablePointsText = value; OnPropertyChanged("AvailablePointsText"); }
        }

        private string affiliateLink;
        public string AffiliateLink
        {
            get { return affiliateLink; }
            set { affiliateLink = value; OnPropertyChanged("AffiliateLink"); }
        }

        ICollection<Bonus> availableBonuses;
        public ICollection<Bonus> AvailableBonuses
        {
            get { return availableBonuses; }
            set { availableBonuses = value; OnPropertyChanged("AvailableBonuses"); }
        } 

        Command fetchAvailableBonusesCommand;
        /// <summary>
        /// The command is built lazily on first read and then reused, so bindings always get the
        /// same instance. Running it starts ExecutableFetchAvailableBonusesCommand, whose own try
        /// block catches its exceptions.
        /// </summary>
        public Command FetchAvailableBonusesCommand
        {
            get
            {
                return fetchAvailableBonusesCommand ??
                    (fetchAvailableBonusesCommand = new Command(async () => await ExecutableFetchAvailableBonusesCommand()));
            }
        }


        /// <summary>
        /// This singleton holds the cached Account and RewardsResponse that the methods below read
        /// back after each service call.
        /// </summary>
        private AccountService accService = AccountService.Instance;

        public MyAccountViewModel()
        {
            // Takes whatever account the service has already cached, which can be null until
            // ExecutableFetchAccountCommand loads one.
            this.Account = accService.Account;
        }

        
        public async Task ExecutableFetchAccountCommand()
        {
            // This guard is shared by the fetch and apply methods: a call made while another is
            // running is dropped, not queued.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // A cached account skips the network entirely, and the finally block still clears
                // IsBusy after this early return.
                if (accService.Account != null)
                {
                    this.Account = accService.Account;
                    return;
                }

                bool conn = await ConnectivityService.IsConnected();

                if (conn)
                {
                    var success = await FetchAccount();
                    if (success)
                    {
                        // FetchAccount stores its result on the service, so the property is
                        // refreshed from there rather than from a returned value.
                        this.Account = accService.Account;
                    }
                    else
                        DialogService.ShowError(Strings.ErrorOccurred);
                }
                else
                    DialogService.ShowError(Strings.NoInternetConnection);
            }
            catch (Exception ex)
            {
                // Exceptions are reported and then swallowed, so the user sees no dialog for them.
                Insights.Report(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task ExecutableFetchAvailableBonusesCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                bool conn = await ConnectivityService.IsConnected();

                if (conn)
                {
                    var success = await FetchAvailableBonuses();

                    // The loading indicator is dismissed as soon as the request finishes, before
                    // either the success update or the error dialog.
                    DialogService.HideLoading();

                    if (success)
                    {
                        // All three values come from the RewardsResponse that a successful
                        // GetRewards left on the service.
                        this.AvailableBonuses = accService.RewardsResponse.AvailableBonuses;
                        this.TotalPointsAvailable = accService.RewardsResponse.TotalPointsAvailable;
                        this.AffiliateLink = accService.RewardsResponse.AffiliateUrl;

                        // Zero points gets a fixed message. Otherwise the text joins the point
                        // count, the currency symbol and AvailablePointsValue in "F" fixed-point
                        // format with the culture's default decimals; with two decimals, 2.5 shows
                        // as "2.50".
                        if (this.TotalPointsAvailable == 0)
                            this.AvailablePointsText = "You haven't earned any points yet";
                        else
                            this.AvailablePointsText = "You’ve earned " + this.TotalPointsAvailable + "pts worth " +
                                accService.RewardsResponse.Currency.Symbol +
                                accService.RewardsResponse.AvailablePointsValue.ToString("F") +
                                " off your next order";
                    }
                    else
                        DialogService.ShowError(Strings.ErrorOccurred);
                }
                else
                    DialogService.ShowError(Strings.NoInternetConnection);
            }
            catch (Exception ex)
            {
                Insights.Report(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task ExecutableApplyBonusCommand(BonusType bonusType, bool showApplied)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                bool conn = await ConnectivityService.IsConnected();

                if (conn)
                {
                    // showApplied only controls the success dialog. A false result from the
                    // service shows nothing here, unlike in the fetch methods.
                    var success = await ApplyBonus(bonusType);

                    if (success)
                    {
                        if (showApplied)
                            DialogService.ShowSuccess(Strings.BonusApplied);
                    }
                }
                else
                    DialogService.ShowError(Strings.NoInternetConnection);
            }
            catch (Exception ex)
            {
                Insights.Report(ex);
            }
            finally
            {
                IsBusy = false;
            }

        }

        private async Task<bool> ApplyBonus(BonusType bonusType)
        {
            return await accService.ApplyBonus(bonusType);
        }

        private async Task<bool> FetchAvailableBonuses()
        {
            return await accService.GetRewards();
        }

        private async Task<bool> FetchAccount()
        {
            // The fetched account overwrites the service's cache, so a null result also clears it.
            // Success means a non-null account.
            accService.Account = await accService.GetAccount();

            return accService.Account != null;
        }

        /// <summary>
        /// Posts to Facebook and, on success, claims the FacebookShare bonus without showing a
        /// confirmation.
        /// </summary>
        public async Task ExecuteFacebookPost(String token, String additionalText, String affiliateLink)
        {
            try
            {
                // Unlike the fetch and apply methods, this neither checks nor sets IsBusy on
                // entry. The sharing message appears before the post is attempted.
                bool conn = await ConnectivityService.IsConnected();

                if (conn)
                {
                    DialogService.ShowSuccess(Strings.SharingMessage);

                    bool tokenSuccess = await accService.FacebookPost(token, additionalText, affiliateLink);

                    if (tokenSuccess)
                    {
                        // ExecutableApplyBonusCommand returns at once while IsBusy is set, so the
                        // flag is cleared here to let the claim run. Passing false suppresses its
                        // success dialog.
                        IsBusy = false;
                        await ExecutableApplyBonusCommand(BonusType.FacebookShare, false);
                    }
                    else
                        DialogService.ShowError(Strings.FacebookPostError);
                }
                else
                    DialogService.ShowError(Strings.NoInternetConnection);
            }
            catch (Exception ex)
            {
                Insights.Report(ex);
            }
            finally
            {
                // This clears the flag again after the claim, or after any failure.
                IsBusy = false;
            }
        }

        public async Task ExecuteTwitterFollow()
        {
            try
            {
                // The flow matches ExecuteFacebookPost, but sends the follow request and claims
                // the TwitterFollow bonus.
                bool conn = await ConnectivityService.IsConnected();

                if (conn)
                {
                    DialogService.ShowSuccess(Strings.FollowMessage);

                    bool response = await accService.TwitterFollow();

                    if (response)
                    {
                        IsBusy = false;
                        await ExecutableApplyBonusCommand(BonusType.TwitterFollow, false);
                    }
                    else
                        DialogService.ShowError(Strings.FollowError);
                }
                else
                    DialogService.ShowError(Strings.NoInternetConnection);
            }
            catch (Exception ex)
            {
                Insights.Report(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task ExecuteTwitterShare(String tweetText)
        {
            try
            {
                // The flow is the same again, but posts tweetText and claims the TwitterShare
                // bonus.
                bool conn = await ConnectivityService.IsConnected();

                if (conn)
                {
                    DialogService.ShowSuccess(Strings.SharingMessage);

                    bool response = await accService.TwitterShare(tweetText);

                    if (response)
                    {
                        IsBusy = false;
                        await ExecutableApplyBonusCommand(BonusType.TwitterShare, false);
                    }
                    else
                        DialogService.ShowError(Strings.TweetError);
                }
                else
                    DialogService.ShowError(Strings.NoInternetConnection);
            }
            catch (Exception ex)
            {
                Insights.Report(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
