/*
 * Keeps the app's sign-in session and account data, and wraps each web call from the IWebAccount
 * service so that failures are reported to Insights and come back as false or null instead of
 * being thrown. One lazily created shared instance holds the auth token, the current Account and
 * lists fetched from the server. When it is created, a token is restored from Settings only if its
 * stored expiry is still in the future. Login and Register save a new token, load the account and
 * then fetch current orders. Login() with no arguments reuses the restored token, and LogOut
 * clears memory and Settings only after the server confirms.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElmeVik.ApiService;
using Xamarin.Forms;
using XLabs.Forms;
using XLabs.Ioc;

namespace VELNENIX
{
	public class AccountService
	{

		static AccountService instance;

		/// <summary>
		/// The instance is built on first access, so the constructor's token restore reads Settings
		/// at that moment.
		/// </summary>
		public static AccountService Instance
		{
		    get
		    {
				if (instance == null)
		        {
		            instance = new AccountService();
		        }
		        return instance;
			}
		}

		public string AuthenticationToken { get; set; }
		public Account Account { get; set; }
		/// <summary>
		/// This is true once any token is held, whether restored or newly saved; it does not show
		/// that Account has been loaded.
		/// </summary>
		public bool ReadyToSignIn { get { return !string.IsNullOrEmpty (AuthenticationToken); } }
		public ICollection<ReasonForUsingUs> ReasonsForUsingUs { get; set;}
		public string ForgottenPasswordMessage{ get; set;}
		public GetRewardsResponse RewardsResponse{ get; set;}
		/// <summary>
		/// This is true only when all eight listed settings are non-empty; GCMServerAPIKey, which
		/// GetKeys also stores, is not checked.
		/// </summary>
		public bool KeysSaved{ get { return !string.IsNullOrEmpty(Settings.InsightsKey) && !string.IsNullOrEmpty(Settings.ParseKey) 
				&& !string.IsNullOrEmpty(Settings.AndroidSenderID) && !string.IsNullOrEmpty(Settings.FacebookAppID) 
				&& !string.IsNullOrEmpty(Settings.TwitterConsumerKey) && !string.IsNullOrEmpty(Settings.TwitterConsumerSecret)
				&& !string.IsNullOrEmpty(Settings.TwitterShareText) && !string.IsNullOrEmpty(Settings.FacebookShareText);}}
		public string SharingMessage { get; set; }

		protected readonly IWebAccount service = new AccountWebService();
		
		public AccountService ()
 		{
			FetchAuthenticationToken ();
		}

		void FetchAuthenticationToken()
		{
			// A positive Compare means the expiry is later than now. For example, a token saved
			// with a 60-day expiry is restored on day 59 but not on day 61. After
			// RemoveAuthenticationToken sets MinValue, nothing is ever restored.
			if (DateTime.Compare(Settings.TokenExpiration, DateTime.Now) > 0) { 
				AuthenticationToken = Settings.AuthenticationToken;
			} 
		}

		void SaveAuthenticationToken(string token)
		{
			AuthenticationToken = token;
			Settings.AuthenticationToken = token;
			// The expiry is taken from the device clock at save time, always 60 days ahead;
			// nothing from the server sets it.
			Settings.TokenExpiration = DateTime.Now.AddDays (60);
		}

		void RemoveAuthenticationToken()
		{
			// This writes through Instance rather than this; both are the same object when the
			// method is reached via the shared instance.
			AccountService.Instance.AuthenticationToken = string.Empty;
			Settings.AuthenticationToken = string.Empty;
			Settings.TokenExpiration = DateTime.MinValue;
		}

		public async Task<bool> Login(Account account)
		{
			var result = false;

			try {
				// AuthenticateAccount takes the platform as an integer, whereas Register sets the
				// MobileOS enum on the request.
				int os = 0;

				if (Device.OS == TargetPlatform.iOS) {
					os = Convert.ToInt16 (MobileOS.IOS);
				} else {
					os = Convert.ToInt16 (MobileOS.Android);
				}

				var authenticationToken = await service.AuthenticateAccount (account.Email, account.Password, os);

				// A null or empty token leaves all stored state untouched and returns false.
				if (!string.IsNullOrEmpty (authenticationToken)) {
					// The token is saved before the account and orders are requested. If a later
					// step throws, the method returns false but the saved token stays in memory
					// and Settings.
					SaveAuthenticationToken (authenticationToken);
					AccountService.Instance.Account = await GetAccount ();

					await OrderService.Instance.GetCurrentOrders ();

					// The email is remembered only after the account and orders have loaded
					// without throwing.
					Settings.UserEmail = account.Email;

					var properties = new Dictionary<string, string> {
						{ "Name", this.Account.FullName }
					};

					Xamarin.Insights.Identify(this.Account.Email, properties);

					result = true;

				}
			} catch (Exception e) {
				Xamarin.Insights.Report (e);
				result = false;
			}

			return result;
		}

		public async Task<bool> Login()
		{
			var result = false;

			try {

				// This depends on the token restored by the constructor or left by an earlier
				// login. Without one, it returns false without any network call.
				if (!string.IsNullOrEmpty (AuthenticationToken) ) {
						AccountService.Instance.Account = await GetAccount ();

						await OrderService.Instance.GetCurrentOrders ();

						var properties = new Dictionary<string, string> {
							{ "Name", this.Account.FullName }
						};

						Xamarin.Insights.Identify (this.Account.Email, properties);

						result = true;
				}
			} catch (Exception e) {
				Xamarin.Insights.Report (e);
				result = false;
			}

			return result;
		}
			
		public async Task<bool> LogOut()
		{
			var result = false;

			try {

				var response = await service.LogOut ();

					// A false response or an exception leaves the token, its expiry and Account as
					// they were.
					if (response) {
						RemoveAuthenticationToken ();
						Instance.Account = null;
						result = true;
					}
				
			} catch (Exception e) {
				Xamarin.Insights.Report (e);
			    result = false;
			}

			return result;
		}

		public async Task<bool> Register(Account account, int reasonsForUsingUs, bool subscribeToNewsletter)
		{
			var result = false;

			try {
				var registerRequest = new RegisterRequest();

				registerRequest.FullName = account.FullName;
				registerRequest.Email = account.Email;
				registerRequest.Password = account.Password;
				registerRequest.ReasonForUsingUs = reasonsForUsingUs;
				registerRequest.SubsribeToNewsletter = subscribeToNewsletter;
				// The device id is sent with registration from Keys.DeviceToken.
				registerRequest.DeviceId = Keys.DeviceToken;

				if (Device.OS == TargetPlatform.iOS) {
					registerRequest.MobileOS = MobileOS.IOS;
				} else {
					registerRequest.MobileOS = MobileOS.Android;
				}

				var authenticationToken = await service.RegisterUser (registerRequest);

				if (!string.IsNullOrEmpty (authenticationToken)) {
					SaveAuthenticationToken (authenticationToken);
					this.Account = await GetAccount ();

					// The password returned by the server is overwritten with the one the user
					// entered.
					this.Account.Password = account.Password;

					await OrderService.Instance.GetCurrentOrders ();

					var properties = new Dictionary<string, string> {
						{ "Name", this.Account.FullName }
					};

					Xamarin.Insights.Identify(this.Account.Email, properties);

					result = true;
				}
			} catch (Exception e) {
				Xamarin.Insights.Report (e);
				result = false;
			}

			return result;
		}

		public async Task<bool> GetReasonsForUsingUs()
		{
			var result = false;

			try
			{
				var response = await service.ReasonsForUsingUs();

				// A null response keeps any earlier list and returns false.
				if (response != null)
				{
					ReasonsForUsingUs = response;
					result = true;
				}
			}
			catch (Exception e)
			{
                Xamarin.Insights.Report(e);
                result = false;
			}

			return result;
		}

		public async Task<bool> GetKeys()
		{
			var result = false;

			try
			{
				var response = await service.GetKeys();

				// A null response leaves all stored keys unchanged; otherwise all nine values are
				// overwritten, even with empty ones.
				if (response != null)
				{
					Settings.InsightsKey = response.InsightsKey;
					Settings.ParseKey = response.ParseKey;
					Settings.AndroidSenderID = response.AndroidSenderID;
					Settings.GCMServerAPIKey = response.GCMServerAPIKey;
					Settings.FacebookAppID = response.FacebookAppID;
					Settings.TwitterConsumerKey = response.TwitterConsumerKey;
					Settings.TwitterConsumerSecret = response.TwitterConsumerSecret;
					Settings.FacebookShareText = response.FacebookShareText;
					Settings.TwitterShareText = response.TwitterShareText;
					result = true;
				}
			}
			catch (Exception e)
			{
				Xamarin.Insights.Report(e);
				result = false;
			}

			return result;
		}

		public async Task<bool> ForgottenPassword(string email)
		{
			var result = false;

			try {
				var response = await service.ForgottenPassword (email);

				// The result follows the server's Successful flag, and the message is stored for
				// display on success or failure.
				if (response != null) {
					result = response.Successful;
					ForgottenPasswordMessage = response.Message;
				}
			} catch (Exception e) {
				Xamarin.Insights.Report (e);
				result = false;
			}

			return result;
		}

		public async Task<bool> GetRewards()
		{
			var result = false;

			try
			{
				var response = await service.GetRewards();
				if (response != null)
				{
					RewardsResponse = response;
					result = true;
				}
			}
			catch (Exception e)
			{
                Xamarin.Insights.Report(e);
                result = false;
			}

			return result;

		}

		public async Task<bool> ApplyBonus(BonusType bonusType)
		{
			var result = false;
			
			try
			{
				// The server's answer is passed straight through; false can mean refusal or a
				// caught exception.
				result = await service.ApplyBonus(bonusType);
			}
			catch (Exception e)
			{
				Xamarin.Insights.Report(e);
				result = false;
			}
			
			return result;
			
		}

		/// <summary>
		/// Only Email, FullName and Password are copied into a new Account. Null means no account
		/// was returned or the call threw.
		/// </summary>
		public async Task<Account> GetAccount()
		{
			Account account = null;

			try {
				var serverAccount = await service.GetAccount ();

				if (serverAccount != null) {
					account = new Account ();
					account.Email = serverAccount.Email;
					account.FullName = serverAccount.FullName;
					account.Password = serverAccount.Password;

				}
			} catch (Exception e) {
				Xamarin.Insights.Report (e);
				account = null;
			}

			return account;
		}

		/// <summary>
		/// Each value is compared with the current Account, which must be set because it is read
		/// before the try block. Unchanged fields are sent with their current values. For example,
		/// a new name with updatePassword false calls the service with (false, current email, true,
		/// new name, false, current password).
		/// </summary>
		public async Task<UpdateAccountResponse> UpdateAccount(Account account, bool updatePassword)
		{
			var needUpdate = false;
			bool emailChanged = false;
			bool nameChanged = false;
			var newEmail = this.Account.Email;
			var newName = this.Account.FullName;
			var newPassword = this.Account.Password;

			try
			{
				if (this.Account.Email != account.Email)
				{
					newEmail = account.Email;
					emailChanged = true;
					needUpdate = true;
				}
				
				if (this.Account.FullName != account.FullName)
				{
					newName = account.FullName;
					nameChanged = true;
					needUpdate = true;
				}

				if (updatePassword)
				{
					newPassword = account.Password;
					needUpdate = true;
				}

				if (needUpdate)
				{
					var response = await service.UpdateAccount(emailChanged, newEmail, nameChanged, newName, updatePassword, newPassword);

					if (response.Successful)
					{
						// The caller's whole object replaces Account, including its Password even
						// when updatePassword is false.
						this.Account = account;
					}

					return response;

				}

				// When nothing differs, success is reported without contacting the server.
				return new UpdateAccountResponse() { Successful = true };
			}
			catch (Exception e)
			{
				Xamarin.Insights.Report(e);
			}

			// Null is returned only when an exception was caught, so callers must tell it apart
			// from an unsuccessful response.
			return null;

		}

		/// <summary>
		/// This and the following sharing calls report exceptions and return false, so false means
		/// either the server declined or the call failed.
		/// </summary>
		public async Task<bool> FacebookPost(string token, string additionalText, string affiliateLink)
		{
			try {
				var response = await service.FacebookPost (token, additionalText, affiliateLink);

				return response;
			} catch (Exception e) {
				Xamarin.Insights.Report (e);
			}
			return false;
		}

		public async Task<bool> TwitterFollow()
		{
			try {
				var response = await service.TwitterFollow ();

				return response;
			} catch (Exception e) {
				Xamarin.Insights.Report (e);
			}
			return false;
		}

		public async Task<bool> TwitterShare(string tweetText)
		{
			try {
				var response = await service.TwitterShare (tweetText);

				return response;
			} catch (Exception e) {
				Xamarin.Insights.Report (e);
			}
			return false;
		}

		public async Task<bool> ShareReview(string token, string reviewText)
		{
			try {
				var response = await service.ShareReview (token, reviewText);

				return response;
			} catch (Exception e) {
				Xamarin.Insights.Report (e);
			}
			return false;
		}
	}
}
