/*
 * Collects the app's user-facing text as static readonly fields grouped by purpose: labels and
 * headings, progress messages, validation and error texts, confirmations and share prompts. Some
 * are read in this document, such as the menu titles taken from VisitWebsite, Help, AboutUs and
 * LogOut.
 */
namespace VELNENIX
{
    public class Strings
    {
        /// <summary>
        /// Instances carry nothing because every member is static, so the fields are reached
        /// through the type name.
        /// </summary>
        public Strings ()
		{
		}

        /// <summary>
        /// These are static readonly rather than const, so other assemblies read each value at run
        /// time instead of copying it in at compile time.
        /// </summary>
        public static readonly string TagLine = "TRACK YOUR BAGS WORLDWIDE";
        public static readonly string SignIn = "Sign In";
        public static readonly string SignOut = "Sign Out";

        public static readonly string Register = "Register";
        public static readonly string ForgottenPassword = "Forgotten Password";
        public static readonly string Email = "Email";
        public static readonly string Password = "Password";
        public static readonly string FirstName = "First Name";
        public static readonly string Surname = "Surname";
        public static readonly string FullName = "Full Name";
        public static readonly string UploadDocuments = "Upload Documents";
        public static readonly string UploadPhotos = "Upload Photos";
        public static readonly string EmailPrefix = "Email Prefix";
        public static readonly string EditDetails = "Edit Details";
        public static readonly string RewardsTitle = "Rewards Title";
        /// <summary>
        /// ShareUs, MyAccount, OrderHistory and ContactUs repeat titles that MenuListData writes as
        /// literals, and the menu does not read these fields.
        /// </summary>
        public static readonly string ShareUs = "Share Us";
        public static readonly string MyAccount = "My Account";
        public static readonly string OrderHistory = "Order History";
        public static readonly string VisitWebsite = "Visit Website";
        public static readonly string SaveDetails = "Save Details";
        public static readonly string OldPassword = "Old Password";
        public static readonly string NewPassword = "New Password";
        public static readonly string ConfirmPassword = "Confirm Password";
        public static readonly string ReasonForUsingUs = "Reason For Using Us";
        public static readonly string SubscribeToNewsletter = "Subscribe to Newsletter";
        public static readonly string SavePassword = "Save Password";
        public static readonly string NoCurrentOrders = "No Current Orders";
        public static readonly string PaymentRequired = "Pay Now";
        public static readonly string ContactUs = "Contact Us";
        public static readonly string CustomsDocumentImage = "Customs Document Image";
        public static readonly string BagImageUpload = "Photograph of Bags";
        public static readonly string PrintLabels = "Print Labels";
        public static readonly string CompleteDocumentation = "Complete Documentation";
        public static readonly string ChangePassword = "Change Password";
        public static readonly string RequestPassword = "Request Password Reset";
        public static readonly string ForgottenPasswordDescription = "Enter your accounts email below and a password reset request will be sent to you.";
        public static readonly string OrderStatus = "Order Status";
        public static readonly string ActionsRequired = "Actions Required";
        public static readonly string OptionalActions = "Optional Actions";
        public static readonly string RatingIntro = "Please help us improve our service by rating your experience below";
        public static readonly string RequestReview = "Review This Order";
        public static readonly string RecommendUs = "I'd recommend this service to a friend";
        public static readonly string DeliveredOnTime = "My bags were delivered on time";
        /// <summary>
        /// HadProblem pairs with ProblemDescription here and with BlankProblemDescription among the
        /// validation texts below.
        /// </summary>
        public static readonly string HadProblem = "I had a problem";
        public static readonly string ProblemDescription = "Problem Description";

        /// <summary>
        /// Four rating headings in capitals, each matched below by a blank-rating message:
        /// ServiceRating with NoServiceRating, BookingRating with NoBookingRating,
        /// CustomerServiceRating with NoCustomerServiceRating, and ValueRating with NoValueRating.
        /// </summary>
        public static readonly string ServiceRating = "SERVICE";
        public static readonly string BookingRating = "BOOKING PROCESS";
        public static readonly string CustomerServiceRating = "CUSTOMER SERVICES";
        public static readonly string ValueRating = "VALUE FOR MONEY";

        /// <summary>
        /// These four feed the menu entries in MenuListData, so changing any of them renames a menu
        /// item. AboutUs holds the shorter text "About".
        /// </summary>
        public static readonly string AboutUs = "About";
        public static readonly string Help = "Help";
        public static readonly string LogOut = "Log Out";
        public static readonly string Cancel = "Cancel";

        public static readonly string UploadBagsText = "Upload a picture of your bags showing your labels securely attached and \u00A0we'll increase your complimentary cover by £50 per bag free of charge.";
        public static readonly string UseWifiText = "We recommend connecting to wi-fi before uploading images.";

        /// <summary>
        /// DocumentUploadAction repeats the text of UploadDocuments, while BagUploadAction differs
        /// from both UploadPhotos and BagImageUpload. They are separate fields, so changing one
        /// leaves the others unchanged.
        /// </summary>
        public static readonly string DocumentUploadAction = "Upload Documents";
        public static readonly string BagUploadAction = "Photograph Bags";

        /// <summary>
        /// Plain display text; nothing here formats or checks it as a number.
        /// </summary>
        public static readonly string ElmeVikPhoneNumber = "01632 960 000";

        /// <summary>
        /// Both notices write the website into the text itself, so they change independently of
        /// Settings.Website.
        /// </summary>
        public static readonly string LeaveAppForPrint = "You will be taken to ElmeVik.example to print your labels. If your device is not connected to a printer please log on to the website on a different device.";
        public static readonly string LeaveAppForDocumentation = "You will be taken to ElmeVik.example to complete customs documentation. While this step can be completed here we recommend logging on to a device with a larger screen.";

        /// <summary>
        /// Progress texts worded as ongoing actions, such as "Signing In" beside the SignIn label.
        /// </summary>
        public static readonly string SigningIn = "Signing In";
        public static readonly string Registering = "Registering";
        public static readonly string LoggingOut = "Logging Out";
        public static readonly string Review = "Review";
        public static readonly string UploadingPhotos = "Uploading Photos";
        public static readonly string SubmittingReview = "Submitting Review";
        public static readonly string LoadingOrders = "Loading Orders";
        public static readonly string LoadingUserDetails = "Loading User Details";
        public static readonly string UpdatingUserDetails = "Updating User Details";
        public static readonly string GettingBonuses = "Getting Available Bonuses";


        /// <summary>
        /// Error and validation messages. Each is a fixed phrase with no placeholders, so nothing
        /// is filled in at run time.
        /// </summary>
        public static readonly string InvalidCredentials = "Invalid Credentials";
        public static readonly string NoInternetConnection = "No Internet Connection";
        public static readonly string ErrorOccurred = "Error Occurred";
        public static readonly string BlankEmail = "Blank Email";
        public static readonly string InvalidEmail = "Invalid Email";
        public static readonly string BlankPassword = "Blank Password";
        public static readonly string InvalidPassword = "Invalid Password";
        public static readonly string InvalidConfirmPassword = "Passwords don't match";
        public static readonly string BlankFullName = "Blank Full Name";
        public static readonly string InvalidReasonForUsing = "Blank Reason for Using Us";

        /// <summary>
        /// InvalidFullName is kept apart from BlankFullName above, giving separate wording for an
        /// empty name and a rejected one.
        /// </summary>
        public static readonly string InvalidFullName = "Invalid Full Name";
        public static readonly string NoPhotoUploads = "No Photos to Upload";
        public static readonly string NoBookingRating = "Blank Booking Process Rating";
        public static readonly string NoCustomerServiceRating = "Blank Customer Service Rating";
        public static readonly string NoServiceRating = "Blank Service Rating";
        public static readonly string NoValueRating = "Blank Value for Money Rating";
        public static readonly string BlankProblemDescription = "Blank Problem Description";
        public static readonly string BlankDisplayName = "Blank Display Name";
        public static readonly string BlankTitle = "Blank Title";
        public static readonly string BlankDescription = "Blank Description";
        /// <summary>
        /// The word limit is written into the text, and no numeric constant here ties it to any
        /// check.
        /// </summary>
        public static readonly string DescriptionTooLong = "Description must be 100 words or less";

        public static readonly string UploadPhotosErrorOccurred = "Error Occurred, Please visit main site to Upload";
        public static readonly string FacebookNotInstalled = "No facebook account on device";
        public static readonly string FacebookPostError = "Error occurred when posting to Facebook";
        public static readonly string TweetError = "Error occurred when sending Tweet";
        public static readonly string FollowError = "Error occurred when following ElmeVik";
        /// <summary>
        /// Success and thank-you messages come first. The share prompts after them come in pairs
        /// such as FacebookShare and FacebookShareNoPoints: one ends mid-sentence with "to earn",
        /// and the other is complete without it.
        /// </summary>
        public static readonly string ReviewSubmitted = "Review Submitted";
        public static readonly string UploadPhotosSucceeded = "Upload Photos Succeeded";
        public static readonly string UserDetailsUpdated = "User Details Updated";
        public static readonly string PasswordUpdated = "Password Updated";
        public static readonly string PasswordRequest = "Password Reset Email Sent";
        public static readonly string SharingMessage = "Thanks for sharing!";
        public static readonly string FollowMessage = "Thanks for following!";
        public static readonly string SharingReview = "Sharing Review, please allow a few minutes for rewards to be updated";
        public static readonly string BonusApplied = "Bonus Applied";
        public static readonly string ReviewSubmittedDescription = "Thank you for submitting a review, you can share your review below to earn rewards";
        public static readonly string FacebookShare = "Share us now on facebook to earn";
        public static readonly string FacebookShareNoPoints = "Share us now on Facebook";
        public static readonly string TapToShare = "Tap to share now";
        public static readonly string FacebookLike = "Like us now on facebook to earn";
        public static readonly string TapToLike = "Tap to like now";
        public static readonly string TwitterFollow = "Follow us now on twitter to earn";
        public static readonly string TwitterFollowNoPoints = "Follow us now on twitter";
        public static readonly string TapToFollow = "Tap to follow now";
        public static readonly string TwitterShare = "Share us now on twitter to earn";
        public static readonly string TwitterShareNoPoints = "Share us now on twitter";

        /// <summary>
        /// Each share text begins with a space, which is kept when it is joined after other text.
        /// These are fixed, while the Settings properties with the same names are separate and can
        /// be set.
        /// </summary>
        public static readonly string FacebookShareText = " ElmeVik - https://www.elmevik.example/";
        public static readonly string TwitterShareText = " @elmevik https://www.elmevik.example/";
    }
}
