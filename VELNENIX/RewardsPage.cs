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
    /// <summary>
    /// Backs the review form for one journey: the ratings and text, validation, submitting, and the
    /// review bonus after a share. Each public action checks IsBusy first and returns at once if it
    /// is set, so only one action runs at a time.
    /// </summary>
    public class ReviewViewModel:BaseViewModel
    {
        int journeyID;
        string displayName;
        int rateBookingProcess;
        int rateCustomerServiceStaff;
        int rateService;
        int rateValue;
        bool deliveredOnTime;
        bool hadProblem;
        string problemDescription;
        bool recommendUs;
        string title;
        string description;
        Command submitReviewUserCommand;
        ICollection<ElmeVik.ApiService.Bonus> availableBonuses;
        OrderService orderService = OrderService.Instance;
        AccountService accountService = AccountService.Instance;

        public int JourneyID
        {
            get
            {
                return journeyID;
            }
            set
            {
                journeyID = value;
                OnPropertyChanged("JourneyID");
            }
        }

        public string DisplayName
        {
            get
            {
                return displayName;
            }
            set
            {
                displayName = value;
                OnPropertyChanged("DisplayName");
            }
        }

        public int RateBookingProcess
        {
            get
            {
                return rateBookingProcess;
            }
            set
            {
                rateBookingProcess = value;
                OnPropertyChanged("RateBookingProcess");
            }
        }

        public int RateCustomerServiceStaff
        {
            get
            {
                return rateCustomerServiceStaff;
            }
            set
            {
                rateCustomerServiceStaff = value;
                OnPropertyChanged("RateCustomerServiceStaff");

            }
        }

        public int RateService
        {
            get
            {
                return rateService;
            }
            set
            {
                rateService = value;
                OnPropertyChanged("RateService");
            }
        }

        public int RateValue
        {
            get
            {
                return rateValue;
            }
            set
            {
                rateValue = value;
                OnPropertyChanged("RateValue");

            }
        }

        public bool DeliveredOnTime
        {
            get
            {
                return deliveredOnTime;
            }
            set
            {
                deliveredOnTime = value;
                OnPropertyChanged("DeliveredOnTime");
            }
        }

        public bool HadProblem
        {
            get
            {
                return hadProblem;
            }
            set
            {
                hadProblem = value;
                OnPropertyChanged("HadProblem");
            }
        }

        public string ProblemDescription
        {
            get
            {
                return problemDescription;
            }
            set
            {
                problemDescription = value;
                OnPropertyChanged("ProblemDescription");
            }
        }

        public bool RecommendUs
        {
            get
            {
                return recommendUs;
            }
            set
            {
                recommendUs = value;
                OnPropertyChanged("RecommendUs");
            }
        }

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                OnPropertyChanged(TitlePropertyName);
            }
        }

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
                OnPropertyChanged("Description");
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


        public Command SubmitReviewUserCommand
        {
            get
            {
                // Created on first use and then reused, so every binding gets the same Command
                // instance.
                return submitReviewUserCommand ??
                    (submitReviewUserCommand = new Command(async () => await ExecuteSubmitReviewUserCommand()));
            }
        }



        /// <summary>
        /// Only the first space-separated word of the account's full name becomes the default
        /// display name. Without an account, DisplayName stays null and validation will ask for
        /// one.
        /// </summary>
        public ReviewViewModel(int journeyID)
        {
            JourneyID = journeyID;
            if (accountService.Account != null)
            {
                DisplayName = accountService.Account.FullName.Split(' ').First();
            }
        }

        /// <summary>
        /// Returns an empty string when every check passes. Otherwise it returns the message for
        /// the first check that fails, so the order below decides which error the user sees. A
        /// rating of 0 means none was chosen.
        /// </summary>
        string IsValid()
        {
            string validation = string.Empty;

            if (RateBookingProcess == 0) { return Strings.NoBookingRating; }
            if (RateCustomerServiceStaff == 0) { return Strings.NoCustomerServiceRating; }
            if (RateService == 0) { return Strings.NoServiceRating; }
            if (RateValue == 0) { return Strings.NoValueRating; }
            if (HadProblem == true && string.IsNullOrEmpty(ProblemDescription)) { return Strings.BlankProblemDescription; }
            if (string.IsNullOrEmpty(DisplayName)) { return Strings.BlankDisplayName; }
            if (string.IsNullOrEmpty(Title)) { return Strings.BlankTitle; }
            if (string.IsNullOrEmpty(Description)) { return Strings.BlankDescription; }
            // Counts spaces, not words. "a b c" splits into 3 pieces, so the count is 2. A text of
            // 101 single-spaced words gives 100 and passes, while 102 words fails. Each extra
            // space inside the text also adds to the count.
            if (Description.Trim().Split(' ').Length - 1 > 100) { return Strings.DescriptionTooLong; }

            return validation;
        }
        /// <summary>
        /// Returns true only when the server accepts the review. A validation error, no connection,
        /// a rejected submit or an exception all return false. An exception is reported to Insights
        /// and shown as an error.
        /// </summary>
        public async Task<bool> ExecuteSubmitReviewUserCommand()
        {
            // An action already in progress gives the same false as a failure.
            if (this.IsBusy == true) { return false; }

            this.IsBusy = true;
            try
            {
                string valid = IsValid();
                if (valid == string.Empty)
                {
                    DialogService.ShowLoading(Strings.SubmittingReview);
                    bool isConnected = await ConnectivityService.IsConnected();
                    if (isConnected)
                    {

                        bool isSubmitted = await SubmitReview();
                        DialogService.HideLoading();
                        if (isSubmitted)
                        {

                            DialogService.ShowSuccess(Strings.ReviewSubmitted);
                            return true;
                        }
                        else
                        {
                            DialogService.ShowError(Strings.ErrorOccurred);
                        }
                    }
                    else
                    {
                        DialogService.HideLoading();
                        DialogService.ShowError(Strings.NoInternetConnection);
                    }
                }
                else
                {
                    DialogService.ShowError(valid);
                }
            }
            catch (Exception ex)
            {
                Insights.Report(ex);
                DialogService.HideLoading();
                DialogService.ShowError(Strings.ErrorOccurred);
            }
            finally
            {
                this.IsBusy = false;
            }
            return false;
        }

        async Task<bool> SubmitReview()
        {
            var submitReviewRequest = new ElmeVik.ApiService.ReviewRequest()
            {
               JourneyId = this.JourneyID,
               DisplayName = this.DisplayName,
               RateBookingProcess = this.RateBookingProcess,
               RateCustomerServicesStaff = this.RateCustomerServiceStaff,
               RateService = this.RateService,
               RateValue = this.RateValue,
               DeliveredOnTime = this.DeliveredOnTime,
               HadProblem = this.HadProblem,
               ProblemDescription = this.ProblemDescription,
               RecommendUs = this.RecommendUs,
               Title = this.Title,
               Description = this.Description
            };

            bool isSubmitted = await orderService.SubmitReview(submitReviewRequest);

            return isSubmitted;
        }

        /// <summary>
        /// Replaces the display name with the whole full name, where the constructor keeps only the
        /// first word. Being offline, getting no account or an exception all leave DisplayName
        /// unchanged and show nothing.
        /// </summary>
        public async Task ExecutableFetchDisplayNameCommand()
        {

            if (this.IsBusy == true) { return; }

            this.IsBusy = true;
            try
            {

                bool isConnected = await ConnectivityService.IsConnected();
                if (isConnected)
                {
                    bool fetchAccount = await FetchAccount();
                    if (fetchAccount)
                    {
                        DisplayName = accountService.Account.FullName;
                    }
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


        async Task<bool> FetchAccount()
        {

            // Writes the result to the AccountService instance even when it is null, so anything
            // else reading Account sees the same value.
            accountService.Account = await accountService.GetAccount();

            return (accountService.Account != null);
        }


        /// <summary>
        /// AvailableBonuses is read from accountService.RewardsResponse, and only after GetRewards
        /// returns true.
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

                    // Closes any loading dialog that is open. This method never opens one itself.
                    DialogService.HideLoading();
                    if (gotBonuses)
                    {
                        AvailableBonuses = accountService.RewardsResponse.AvailableBonuses;


                    }
                    else
                    {
                        DialogService.ShowError(Strings.ErrorOccurred);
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

        async Task<bool> FetchAvailableBonuses()
        {
            bool gotRewards = await accountService.GetRewards();

            return gotRewards;
        }

        /// <summary>
        /// Shares the review and, if that succeeds, applies the Review bonus. The bonus is applied
        /// only after a successful share.
        /// </summary>
        public async Task ExecuteReviewShare(string token, string additionalText)
        {
            if (this.IsBusy == true) { return; }

            this.IsBusy = true;
            try
            {
                bool isConnected = await ConnectivityService.IsConnected();

                if (isConnected)
                {
                    bool success = await accountService.ShareReview(token, additionalText);

                    if (success)
                    {
                        // ExecutableApplyBonusCommand returns straight away while IsBusy is set.
                        // The flag must be cleared here, or the bonus would never be applied.
                        this.IsBusy = false;
                        await ExecutableApplyBonusCommand(ElmeVik.ApiService.BonusType.ReviewShare);

                    }
                    else
                    {
                        DialogService.ShowError(Strings.ErrorOccurred);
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
        /// A false result from ApplyBonus shows no dialog. Only success and no connection produce
        /// one.
        /// </summary>
        public async Task ExecutableApplyBonusCommand(ElmeVik.ApiService.BonusType bonusType)
        {

            if (this.IsBusy == true) { return; }

            this.IsBusy = true;
            try
            {

                bool isConnected = await ConnectivityService.IsConnected();
                if (isConnected)
                {
                    bool isApplied = await accountService.ApplyBonus(bonusType);
                    if (isApplied)
                    {
                        DialogService.ShowSuccess(Strings.BonusApplied);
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

    /// <summary>
    /// Loads the user's reward totals and affiliate link, and posts to Facebook or Twitter. After
    /// each successful post it applies the bonus for that kind of post.
    /// </summary>
    public class ShareUsViewModel :BaseViewModel
    {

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


        public Command FetchAvailableBonusesCommand
        {
            get
            {
                // Created on first use and then reused, so every binding gets the same Command
                // instance.
                return fetchAvailableBonusesCommand ??
                    (fetchAvailableBonusesCommand = new Command(async () => await ExecutableFetchAvailableBonusesCommand()));
            }
        }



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

                    // Closes any loading dialog that is open. This method never opens one itself.
                    DialogService.HideLoading();
                    if (gotBonuses)
                    {
                        AvailableBonuses = accService.RewardsResponse.AvailableBonuses;

                        TotalPointsAvailable = accService.RewardsResponse.TotalPointsAvailable;
                        AffiliateLink = accService.RewardsResponse.AffiliateUrl;
                        // Zero points gets its own sentence, so no money value is shown for it.
                        if (TotalPointsAvailable == 0) {
                            AvailablePointsText = "You haven't earned any points yet";
                        }
                        else
                        {
                            // For example, 150 points worth 1.5 with symbol "$" gives "You’ve
                            // earned 150pts worth $1.50 off your next order". "F" uses the current
                            // culture's default number of decimal digits. There is no space
                            // between the number and "pts".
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
        /// Share callers pass false for showApplied, because they already showed a message before
        /// posting. A failed apply shows nothing either way.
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
        /// Unlike the fetch and apply actions, this does not check IsBusy on entry. It still clears
        /// the flag in finally.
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
                        // ExecutableApplyBonusCommand returns straight away while IsBusy is set.
                        // The flag must be cleared here, or the Facebook bonus would never be
                        // applied.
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
                this.IsBusy = false;
            }
        }


        /// <summary>
        /// Follows the same steps as ExecuteFacebookPost, and applies the TwitterFollow bonus
        /// without a second success message.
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
                        // Cleared so ExecutableApplyBonusCommand does not return before applying
                        // the bonus.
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
        /// Follows the same steps as ExecuteFacebookPost, and applies the TwitterShare bonus
        /// without a second success message.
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
                        // Cleared so ExecutableApplyBonusCommand does not return before applying
                        // the bonus.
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

    public class BaseUrlWebView : WebView
    {
        public BaseUrlWebView()
            : base()
        {

        }
    }


}
