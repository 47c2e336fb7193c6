/*
 * Holds the fields of a journey review form, checks them and sends them to OrderService. It also
 * fetches the account name and available bonuses, shares a review and applies bonuses through the
 * shared AccountService instance. Each public Execute or Executable method uses IsBusy as a
 * re-entry guard: it returns at once if the flag is set, sets it, and clears it in finally, so
 * these calls never overlap. Network calls run only after ConnectivityService reports a
 * connection. Failures surface through DialogService, and caught exceptions go to Insights.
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
    public class ReviewViewModel:BaseViewModel
    {
        /// <summary>
        /// Backing fields for the bindable properties below; each setter raises OnPropertyChanged
        /// so bound views refresh. Ratings start at 0, which IsValid treats as not yet rated.
        /// </summary>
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
        /// <summary>
        /// Filled from accountService.RewardsResponse after a successful bonus fetch; null until
        /// then.
        /// </summary>
        ICollection<ElmeVik.ApiService.Bonus> availableBonuses;
        /// <summary>
        /// Singleton instances, so account data written here, such as Account, is seen by every
        /// other user of the same services.
        /// </summary>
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


        /// <summary>
        /// Created on first access and cached. The bool returned by ExecuteSubmitReviewUserCommand
        /// is discarded here, so a caller that needs to know whether submission succeeded must
        /// await that method directly.
        /// </summary>
        public Command SubmitReviewUserCommand
        {
            get
            {
                return submitReviewUserCommand ??
                    (submitReviewUserCommand = new Command(async () => await ExecuteSubmitReviewUserCommand()));
            }
        }



        public ReviewViewModel(int journeyID)
        {
            JourneyID = journeyID;
            if (accountService.Account != null)
            {
                // Keeps only the first space-separated token, e.g. "Ann Lee" gives "Ann". Without
                // a loaded account, DisplayName stays null until set elsewhere.
                DisplayName = accountService.Account.FullName.Split(' ').First();
            }
        }

        /// <summary>
        /// Returns the message for the first failed check, in the order written, or string.Empty
        /// when every check passes. The caller compares against string.Empty, so the checks must
        /// never return that value for a failure.
        /// </summary>
        string IsValid()
        {
            if (RateBookingProcess == 0) { return Strings.NoBookingRating; }
            if (RateCustomerServiceStaff == 0) { return Strings.NoCustomerServiceRating; }
            if (RateService == 0) { return Strings.NoServiceRating; }
            if (RateValue == 0) { return Strings.NoValueRating; }
            // A problem description is required only when HadProblem is set; otherwise it may be
            // blank.
            if (HadProblem == true && string.IsNullOrEmpty(ProblemDescription)) { return Strings.BlankProblemDescription; }
            if (string.IsNullOrEmpty(DisplayName)) { return Strings.BlankDisplayName; }
            if (string.IsNullOrEmpty(Title)) { return Strings.BlankTitle; }
            if (string.IsNullOrEmpty(Description)) { return Strings.BlankDescription; }
            // Counts spaces, not words: 101 single-spaced words give 101 pieces, so 100 passes.
            // 102 words give 101 and fail. Runs of spaces add empty pieces and count toward the
            // limit.
            if (Description.Trim().Split(' ').Length - 1 > 100) { return Strings.DescriptionTooLong; }

            return string.Empty;
        }
        /// <summary>
        /// Returns true only when the server accepts the review. A validation error, no connection,
        /// a rejected submit or an exception all return false. An exception is reported to Insights
        /// and shown as an error.
        /// </summary>
        public async Task<bool> ExecuteSubmitReviewUserCommand()
        {
            // Returns false while another guarded operation is in progress, with no message to the
            // user.
            if (this.IsBusy == true) { return false; }

            this.IsBusy = true;
            try
            {
                string valid = IsValid();
                if (valid == string.Empty)
                {
                    // The loading indicator is hidden on every later branch that follows this
                    // call, including the catch block, before any dialog appears.
                    DialogService.ShowLoading(Strings.SubmittingReview);
                    bool isConnected = await ConnectivityService.IsConnected();
                    if (isConnected)
                    {

                        bool isSubmitted = await SubmitReview();
                        DialogService.HideLoading();
                        if (isSubmitted)
                        {

                            DialogService.ShowSuccess(Strings.ReviewSubmitted);
                            // Returning from inside try still runs finally, so IsBusy is cleared
                            // on success too.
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
                // Needed here because the exception may be thrown after ShowLoading, while the
                // indicator is still visible.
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
            // Copies the current property values into the API request; RateCustomerServiceStaff
            // maps to the request field RateCustomerServicesStaff.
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

        public async Task ExecutableFetchDisplayNameCommand()
        {

            if (this.IsBusy == true) { return; }

            this.IsBusy = true;
            try
            {

                bool isConnected = await ConnectivityService.IsConnected();
                if (isConnected)
                {
                    // FetchAccount replaces the shared account, so other screens see the refreshed
                    // data as well.
                    bool fetchAccount = await FetchAccount();
                    if (fetchAccount)
                    {
                        // Sets the full name, unlike the constructor, which keeps only the first
                        // token.
                        DisplayName = accountService.Account.FullName;
                    }
                }

            }
            catch (Exception ex)
            {
                // Failures here are only reported; the user sees no dialog, and DisplayName keeps
                // its previous value.
                Insights.Report(ex);
            }
            finally
            {
                this.IsBusy = false;
            }
        }


        async Task<bool> FetchAccount()
        {

            // Overwrites the shared Account even when the fetch returns null, so a failed fetch
            // clears any previously loaded account.
            accountService.Account = await accountService.GetAccount();

            return (accountService.Account != null);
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

                    // Hides a loading indicator this method does not show itself, before either
                    // outcome is reported.
                    DialogService.HideLoading();
                    if (gotBonuses)
                    {
                        // GetRewards is expected to have filled RewardsResponse when it returns
                        // true; this reads the bonuses from there.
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
                // Exceptions are reported but not shown, and HideLoading is not called on this
                // path.
                Insights.Report(ex);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        async Task<bool> FetchAvailableBonuses()
        {
            // Returns only success; the fetched data is read from accountService.RewardsResponse
            // by the caller.
            bool gotRewards = await accountService.GetRewards();

            return gotRewards;
        }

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
                        // Must be cleared before the call below, because
                        // ExecutableApplyBonusCommand returns at once while IsBusy is set and the
                        // share bonus would never be applied. The finally block still clears the
                        // flag afterwards.
                        this.IsBusy = false;
                        // Applies the bonus for sharing a review only after the share itself
                        // succeeded.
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
                    // A false result from ApplyBonus shows nothing; only success and a missing
                    // connection produce a dialog.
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
                // As in the other fetch methods, an exception is reported but the user sees no
                // error.
                Insights.Report(ex);
            }
            finally
            {
                this.IsBusy = false;
            }
        }


    }
}
