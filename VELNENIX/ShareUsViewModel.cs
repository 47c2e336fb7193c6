/*
 * Backs the share page: loads the user's reward points, bonuses and affiliate link from the
 * account service, and posts to Facebook or Twitter, claiming the matching bonus after each
 * successful post. The fetch and the bonus claim both go through the IsBusy guard from
 * BaseViewModel. The three social actions never check that guard; each clears IsBusy before
 * claiming its bonus and again when it ends, so the claim's own guard lets it run. Exceptions in
 * this class are reported to Insights and not shown to the user.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using LinqToTwitter;
using Plugin.Connectivity;
using Xamarin;

#endregion
namespace VELNENIX
{
    public class ShareUsViewModel :BaseViewModel
    {

        /// <summary>
        /// The account service singleton supplies the rewards data and carries out the posts, the
        /// follow and the bonus claims.
        /// </summary>
        AccountService accService = AccountService.Instance;
        string availablePointsText;
        int totalPointsAvailable;
        string affiliateLink;

        ICollection<ElmeVik.ApiService.Bonus> availableBonuses;
        public int TotalPointsAvailable
        {
            get
            {
                return totalPointsAvailable;
            }
            set
            {
                totalPointsAvailable = value;
                OnPropertyChanged("TotalPointsAvailable");
            }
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
            get
            {
                return affiliateLink;
            }
            set
            {
                affiliateLink = value;
                OnPropertyChanged("AffiliateLink");
            }
        }

        public ICollection<ElmeVik.ApiService.Bonus> AvailableBonuses
        {
            get
            {
                return availableBonuses;
            }
            set
            {
                availableBonuses = value;
                OnPropertyChanged("AvailableBonuses");
            }
        }



        Command fetchAvailableBonusesCommand;


        /// <summary>
        /// Created on first read and reused, so every binding shares one Command.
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
        /// Reads everything from accService.RewardsResponse after GetRewards returns true, so that
        /// response must hold the fetched rewards by then. A false result shows ErrorOccurred and
        /// leaves the properties as they were.
        /// </summary>
        public async Task ExecutableFetchAvailableBonusesCommand()
        {

            if (this.IsBusy == true) { return; }

            this.IsBusy = true;
            try
            {
                bool isConnected = await ConnectivityService.IsConnected();

                if (isConnected)
                {
                    bool gotBonuses = await FetchAvailableBonuses();

                    DialogService.HideLoading();
                    if (gotBonuses)
                    {
                        AvailableBonuses = accService.RewardsResponse.AvailableBonuses;

                        TotalPointsAvailable = accService.RewardsResponse.TotalPointsAvailable;
                        AffiliateLink = accService.RewardsResponse.AffiliateUrl;
                        // Zero points gets its own sentence. Otherwise, with 150 points, a symbol
                        // of £ and a value of 2.5, the text reads "You’ve earned 150pts worth
                        // £2.50 off your next order"; "F" writes the value with the culture's
                        // decimal digits, two under the invariant culture.
                        if (TotalPointsAvailable == 0) {
                            AvailablePointsText = "You haven't earned any points yet";
                        }
                        else
                        {
                            AvailablePointsText = "You’ve earned " + TotalPointsAvailable + "pts worth " + accService.RewardsResponse.Currency.Symbol + accService.RewardsResponse.AvailablePointsValue.ToString("F") + " off your next order";
                        }

                    }
                    else
                    {
                        DialogService.ShowError(Strings.ErrorOccurred);
                    }

                }
                else
                {
                    // With no connection, the properties keep their earlier values.
                    DialogService.ShowError(Strings.NoInternetConnection);

                }
            }
            catch (Exception ex)
            {
                Insights.Report(ex);
            }
            finally
            {
                this.IsBusy = false;
            }
        }




        /// <summary>
        /// Claims one bonus type. A false result from the service shows nothing, and showApplied
        /// only decides whether a success is announced. The social actions below pass false, so
        /// their bonus is claimed silently.
        /// </summary>
        public async Task ExecutableApplyBonusCommand(ElmeVik.ApiService.BonusType bonusType, bool showApplied)
        {

            if (this.IsBusy == true) { return; }

            this.IsBusy = true;
            try
            {

                bool isConnected = await ConnectivityService.IsConnected();
                if (isConnected)
                {
                    bool isApplied = await ApplyBonus(bonusType);
                    if (isApplied)
                    {
                        if (showApplied)
                        {
                            DialogService.ShowSuccess(Strings.BonusApplied);
                        }
                    }
                }
                else
                {
                    DialogService.ShowError(Strings.NoInternetConnection);

                }
            }
            catch (Exception ex)
            {
                Insights.Report(ex);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        async Task<bool> ApplyBonus(ElmeVik.ApiService.BonusType bonusType)
        {
            bool isApplied = await accService.ApplyBonus(bonusType);

            return isApplied;
        }

        async Task<bool> FetchAvailableBonuses()
        {
            bool gotRewards = await accService.GetRewards();

            return gotRewards;
        }

        /// <summary>
        /// Shows SharingMessage as a success dialog before the post is made, then posts the text
        /// with the affiliate link using the given token. It neither checks nor sets IsBusy at the
        /// start, so it can run alongside a fetch.
        /// </summary>
        public async Task ExecuteFacebookPost(string token, string additionalText, string affiliateLink)
        {

            try
            {
                bool isConnected = await ConnectivityService.IsConnected();

                if (isConnected)
                {
                    DialogService.ShowSuccess(Strings.SharingMessage);
                    bool success = await accService.FacebookPost(token, additionalText, affiliateLink);

                    if (success)
                    {
                        // Clearing IsBusy here keeps ExecutableApplyBonusCommand from returning
                        // early at its guard, which would skip the FacebookShare bonus.
                        this.IsBusy = false;
                        await ExecutableApplyBonusCommand(ElmeVik.ApiService.BonusType.FacebookShare, false);

                    }
                    else
                    {
                        DialogService.ShowError(Strings.FacebookPostError);
                    }

                }
                else
                {
                    DialogService.ShowError(Strings.NoInternetConnection);

                }
            }
            catch (Exception ex)
            {
                Insights.Report(ex);
            }
            finally
            {
                // This also runs after the bonus claim, so IsBusy ends false whichever path was
                // taken.
                this.IsBusy = false;
            }
        }


        /// <summary>
        /// TwitterFollow takes no arguments here, so what is followed is decided inside the account
        /// service. Success claims the TwitterFollow bonus the same way the Facebook post claims
        /// its own.
        /// </summary>
        public async Task ExecuteTwitterFollow()
        {

            try
            {
                bool isConnected = await ConnectivityService.IsConnected();

                if (isConnected)
                {
                    DialogService.ShowSuccess(Strings.FollowMessage);

                    bool success = await accService.TwitterFollow();

                    if (success)
                    {
                        // As with the Facebook post, clearing IsBusy lets the claim get past its
                        // guard.
                        this.IsBusy = false;
                        await ExecutableApplyBonusCommand(ElmeVik.ApiService.BonusType.TwitterFollow, false);

                    }
                    else
                    {
                        DialogService.ShowError(Strings.FollowError);
                    }

                }
                else
                {
                    DialogService.ShowError(Strings.NoInternetConnection);

                }
            }
            catch (Exception ex)
            {
                Insights.Report(ex);
            }
            finally
            {
                this.IsBusy = false;
            }
        }



        /// <summary>
        /// Tweets tweetText as given, with no affiliate link added here, and on success claims the
        /// TwitterShare bonus silently.
        /// </summary>
        public async Task ExecuteTwitterShare(string tweetText)
        {

            try
            {
                bool isConnected = await ConnectivityService.IsConnected();

                if (isConnected)
                {
                    DialogService.ShowSuccess(Strings.SharingMessage);

                    bool success = await accService.TwitterShare(tweetText);

                    if (success)
                    {
                        this.IsBusy = false;
                        await ExecutableApplyBonusCommand(ElmeVik.ApiService.BonusType.TwitterShare, false);

                    }
                    else
                    {
                        DialogService.ShowError(Strings.TweetError);
                    }

                }
                else
                {
                    DialogService.ShowError(Strings.NoInternetConnection);

                }
            }
            catch (Exception ex)
            {
                Insights.Report(ex);
            }
            finally
            {
                this.IsBusy = false;
            }
        }
    }
}
