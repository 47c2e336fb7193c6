/*
 * Talks to the account web service, Facebook and Twitter through one shared instance. Each web
 * call resets the Accept header of a single static HttpClient to JSON. Calls that need a signed-in
 * user also add a Basic Authorization header built from
 * AccountService.Instance.AuthenticationToken. The request goes to a path under
 * Keys.WebServiceHost, and a success body is deserialised into the result type. Any other status
 * becomes an Exception whose message is the numeric status and reason phrase, such as "404 (Not
 * Found)". Registration goes through a platform IRegisterUser instead of the client, and the
 * social methods return false on failure.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Facebook;
using Newtonsoft.Json;
using ElmeVik.ApiService;
using Xamarin;
using Xamarin.Forms;

using Newtonsoft.Json.Linq;

namespace VELNENIX
{
	/// <summary>
	/// Implements IWebAccount; every HTTP method here works on the static client, so request
	/// headers are shared state across all calls and instances.
	/// </summary>
	public class AccountWebService : IWebAccount
	{
		/// <summary>
		/// Backing field for Instance, created on first access.
		/// </summary>
		private static AccountWebService instance;
		/// <summary>
		/// One handler and one client serve every call, so default headers set by one method are
		/// still present when the next method sends.
		/// </summary>
		static HttpClientHandler handler = new HttpClientHandler();
		static HttpClient client = new HttpClient(handler);
		static ManualResetEvent allDone = new ManualResetEvent(false);
		RegisterRequest registerRequest { get; set; }

		public static AccountWebService Instance
		{
			get
			{
				// The constructor is public as well, so separate instances can exist, but they all
				// still use the same static client.
				if (instance == null)
				{
					instance = new AccountWebService();
				}
				return instance;
			}
		}

		public AccountWebService ()
		{
		}

		public async Task<string> AuthenticateAccount(string email, string password, int mobileOS)
		{
			// An empty device token is replaced by "noToken" and written back to Keys.DeviceToken,
			// so later readers of Keys.DeviceToken also see "noToken".
			if (Keys.DeviceToken == "")
			{
				Keys.DeviceToken = "noToken";
			}
			client.DefaultRequestHeaders.Accept.Clear();
			client.DefaultRequestHeaders.Accept.Add (new MediaTypeWithQualityHeaderValue ("application/json"));
			// Sends a form-URL-encoded body with four fields, with mobileOS sent as decimal text;
			// no Authorization header is set here, so any header left by an earlier call is still
			// attached.
			HttpResponseMessage response = await client.PostAsync(new Uri(Keys.WebServiceHost + "/account/AuthenticateUser"), new FormUrlEncodedContent(new Dictionary<string, string> {
				{ "email", email }, { "password", password }, { "deviceid", Keys.DeviceToken }, { "mobileos", mobileOS.ToString() } }));

			if (response.IsSuccessStatusCode)
			{
				var data = await response.ReadSingleAsync<LoginResponse>();

				// Only the LoginToken from the response is passed back to the caller.
				return data.LoginToken;
			}
			else
			{
				throw new Exception(string.Format("{0} ({1})", (int)response.StatusCode, response.ReasonPhrase));
			}
		}

		public async Task<bool> LogOut()
		{
			client.DefaultRequestHeaders.Accept.Clear();
			client.DefaultRequestHeaders.Accept.Add (new MediaTypeWithQualityHeaderValue ("application/json"));
			// Builds Basic credentials with the token as user name and an empty password: token
			// "abc" becomes "abc:", which encodes to "YWJjOg==".
			string creds = Convert.ToBase64String(Encoding.UTF8.GetBytes(AccountService.Instance.AuthenticationToken + ":"));
			client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", creds );

			// The token is also sent in the body, as a JSON string literal.
			var content = new StringContent(JsonConvert.SerializeObject(AccountService.Instance.AuthenticationToken), System.Text.Encoding.UTF8, "application/json");
			HttpResponseMessage response = await client.PostAsync(new Uri(string.Format(Keys.WebServiceHost + "/account/LogOut", ""))
				,content);

			if (response.IsSuccessStatusCode)
			{
				var data = await response.ReadSingleAsync<bool>();

				return data;
			}
			else if (response.StatusCode == HttpStatusCode.Unauthorized)
			{
				// A 401 from LogOut counts as already logged out, so it returns true instead of
				// throwing.
				return true;
			}
			else
			{
				throw new Exception(string.Format("{0} ({1})", (int)response.StatusCode, response.ReasonPhrase));
			}
		}

		public async Task<string> RegisterUser (RegisterRequest request)
		{
			try{
				// Non-string fields are turned into text with ToString before being encoded.
				var values = new Dictionary<string, string>{
					{ "deviceid", request.DeviceId },
					{ "email", request.Email },
					{ "fullname", request.FullName },
					{ "mobileos", request.MobileOS.ToString() },
					{ "password", request.Password },
					{ "reasonforusingus", request.ReasonForUsingUs.ToString() },
					{ "subscribetonewsletter", request.SubsribeToNewsletter.ToString() }					
				};

				var content = new StringBuilder();

				foreach (KeyValuePair<string, string> kvp in values) {
					// Only values are URL-encoded, and each pair ends with "&", including the
					// last; for example, email "a b@x" gives "email=a+b%40x&".
					content.Append(kvp.Key + "=" + WebUtility.UrlEncode(kvp.Value) + "&");
				}

				// The platform implementation is called synchronously with the encoded form string
				// and returns the raw response text, which is then parsed as JSON.
				var registerResult = DependencyService.Get<IRegisterUser> ().RegisterUser(content.ToString());

				var data = JObject.Parse(registerResult);

				// If the JSON has no LoginToken property, the cast yields null.
				return (string)data["LoginToken"];

			}	catch (Exception ex){
				// Any failure, whether in encoding, the platform call or JSON parsing, becomes an
				// empty string, so callers can't tell which step failed.
				return "";
			}
		}

		private void GetRequestStreamCallback (IAsyncResult asynchronousResult)
		{
		}

		public async Task<ICollection<ReasonForUsingUs>> ReasonsForUsingUs ()
		{
			client.DefaultRequestHeaders.Accept.Clear();
			client.DefaultRequestHeaders.Accept.Add (new MediaTypeWithQualityHeaderValue ("application/json"));
			HttpResponseMessage response = await client.GetAsync(new Uri(string.Format(Keys.WebServiceHost + "/account/ReasonsForUsingUs", "")));

			if (response.IsSuccessStatusCode)
			{
				var data = await response.ReadSingleAsync<ElmeVik.ApiService.ReasonsForUsingUsResponse>();

				// Only the Reasons collection is returned, not the whole response object.
				return data.Reasons;
			}
			else
			{
				throw new Exception(string.Format("{0} ({1})", (int)response.StatusCode, response.ReasonPhrase));
			}
		}

		public async Task<AppData> GetKeys()
		{
			client.DefaultRequestHeaders.Accept.Clear();
			client.DefaultRequestHeaders.Accept.Add (new MediaTypeWithQualityHeaderValue ("application/json"));
			HttpResponseMessage response = await client.GetAsync(new Uri(string.Format(Keys.WebServiceHost + "/account/appdata", "")));

			if (response.IsSuccessStatusCode)
			{
				// The whole AppData object is returned as received.
				var data = await response.ReadSingleAsync<AppData>();

				return data;
			}
			else
			{
				throw new Exception(string.Format("{0} ({1})", (int)response.StatusCode, response.ReasonPhrase));
			}
		}


		public async Task<FogottenPasswordResponse> ForgottenPassword(string email)
		{
			FogottenPasswordRequest request = new FogottenPasswordRequest();

			request.Email = email;

			client.DefaultRequestHeaders.Accept.Clear();
			client.DefaultRequestHeaders.Accept.Add (new MediaTypeWithQualityHeaderValue ("application/json"));
			// The email is wrapped in a request object and sent as JSON, unlike the form body used
			// by AuthenticateAccount.
			var content = new StringContent(JsonConvert.SerializeObject(request), System.Text.Encoding.UTF8, "application/json");
			HttpResponseMessage response = await client.PostAsync(new Uri(string.Format(Keys.WebServiceHost + "/account/FogottenPassword ", "")),content );

			if (response.IsSuccessStatusCode)
			{
				var data = await response.ReadSingleAsync<FogottenPasswordResponse>();

				return data;
			}
			else
			{
				throw new Exception(string.Format("{0} ({1})", (int)response.StatusCode, response.ReasonPhrase));
			}
		}

		public async Task<GetRewardsResponse> GetRewards()
		{
			client.DefaultRequestHeaders.Accept.Clear();
			client.DefaultRequestHeaders.Accept.Add (new MediaTypeWithQualityHeaderValue ("application/json"));
			string creds = Convert.ToBase64String(Encoding.UTF8.GetBytes(AccountService.Instance.AuthenticationToken + ":"));
			client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", creds );

			GetRewardsRequest request = new GetRewardsRequest();
			// ApiVersion comes from a freshly built GetRewardsRequest, so the query string carries
			// that type's default value.
			var apiVersion = request.ApiVersion;
			HttpResponseMessage response = await client.GetAsync(new Uri(string.Format(Keys.WebServiceHost + "/account/Rewards?apiversion={0}", apiVersion)));

			if (response.IsSuccessStatusCode)
			{
				var data = await response.ReadSingleAsync<GetRewardsResponse>();

				return data;
			}
			else
			{
				throw new Exception(string.Format("{0} ({1})", (int)response.StatusCode, response.ReasonPhrase));
			}
		}

		public async Task<bool> ApplyBonus(BonusType bonusType)
		{
			client.DefaultRequestHeaders.Accept.Clear();
			client.DefaultRequestHeaders.Accept.Add (new MediaTypeWithQualityHeaderValue ("application/json"));



			// The bonus type travels in a JSON body, and the authenticated user is identified by
			// the Basic header set below.
			ApplyBonusRequest request = new ApplyBonusRequest();

			request.BonusType = bonusType;

			string creds = Convert.ToBase64String(Encoding.UTF8.GetBytes(AccountService.Instance.AuthenticationToken + ":"));
			client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", creds );

			var content = new StringContent(JsonConvert.SerializeObject(request), System.Text.Encoding.UTF8, "application/json");
			HttpResponseMessage response = await client.PostAsync(new Uri(string.Format(Keys.WebServiceHost + "/account/ApplyBonus"))
				, content);

			if (response.IsSuccessStatusCode)
			{
				var data = await response.ReadSingleAsync<bool>();

				return data;
			}
			else
			{
				throw new Exception(string.Format("{0} ({1})", (int)response.StatusCode, response.ReasonPhrase));
			}
		}

		public async Task<Account> GetAccount()
		{
			client.DefaultRequestHeaders.Accept.Clear();
			client.DefaultRequestHeaders.Accept.Add (new MediaTypeWithQualityHeaderValue ("application/json"));
			string creds = Convert.ToBase64String(Encoding.UTF8.GetBytes(AccountService.Instance.AuthenticationToken + ":"));
			client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", creds );
				

			// This is a parameterless GET, so the Basic header alone identifies which account is
			// returned.
			HttpResponseMessage response = await client.GetAsync(new Uri(string.Format(Keys.WebServiceHost + "/account/GetAccount")));

			if (response.IsSuccessStatusCode)
			{
				var data = await response.ReadSingleAsync<Account>();

				return data;
			}
			else
			{
				throw new Exception(string.Format("{0} ({1})", (int)response.StatusCode, response.ReasonPhrase));
			}
		}

		public async Task<UpdateAccountResponse> UpdateAccount(bool updateEmail,
			string email, bool updateFullName, string fullname, bool updatePassword, string newPassword)
		{
			try
			{
				// Every field is sent whatever the flags say; the Update flags tell the server
				// which values to apply.
				var request = new UpdateAccountRequest();
				request.UpdateEmail = updateEmail;
				request.Email = email;
				request.UpdateFullName = updateFullName;
				request.FullName = fullname;
				request.UpdatePassword = updatePassword;
				request.NewPassword = newPassword;

				client.DefaultRequestHeaders.Accept.Clear();
				client.DefaultRequestHeaders.Accept.Add (new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue ("application/json"));
				string creds = Convert.ToBase64String(Encoding.UTF8.GetBytes(AccountService.Instance.AuthenticationToken + ":"));
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", creds );

				var content = new StringContent(JsonConvert.SerializeObject(request), System.Text.Encoding.UTF8, "application/json");
				// Uses PUT rather than the POST used by the other write calls.
				HttpResponseMessage response = await client.PutAsync(new Uri(Keys.WebServiceHost + "/account/UpdateAccount")
					, content);

				if (response.IsSuccessStatusCode)
				{
					// Reads the body with ReadAsAsync on the content rather than the
					// ReadSingleAsync helper used elsewhere.
					var data = await response.Content.ReadAsAsync<UpdateAccountResponse>();

					return data;
				}
				else
				{
					throw new Exception(string.Format("{0} ({1})", (int)response.StatusCode, response.ReasonPhrase));
				}
			}	catch (Exception ex){
				// Rethrows a new Exception that carries only the message, so callers still see
				// status text such as "500 (Internal Server Error)", but not the original
				// exception type.
				throw new Exception(ex.Message);
			}
		}

		public async Task<bool> FacebookPost(string token, string additionalText, string affiliateLink)
		{
			try {
				bool res = false;

				// The continuation sets res only when the post did not fault; awaiting the
				// continuation does not rethrow a fault from the post itself, so a failed post
				// shows up as false rather than an exception.
				await (new FacebookClient(token)).PostTaskAsync("me/feed", new 
					{ 
						message = additionalText + Environment.NewLine, 
						link = affiliateLink
					}
				).ContinueWith(t => {
					if (!t.IsFaulted)
					{
						res = true;
					}
				});

				return res;
			}
			catch (Exception ex)
			{
				// Exceptions thrown outside the continuation, such as while building the client,
				// also end as false.
				return false;
			}
		}

		//   follow the official twitter account (will be called after the user shares their first review)
		public async Task<bool> TwitterFollow()
		{
			try {
				// Credentials are read from App.TwitterAccount on every call, so they must be
				// filled in before any Twitter method runs.
				var credentials = new LinqToTwitter.InMemoryCredentialStore{
					ConsumerKey = App.TwitterAccount.ConsumerKey, 
					ConsumerSecret = App.TwitterAccount.ConsumerSecret,
					OAuthToken = App.TwitterAccount.OAuthToken, 
					OAuthTokenSecret = App.TwitterAccount.OAuthTokenSecret};

				var twitterCtx = new LinqToTwitter.TwitterContext(new LinqToTwitter.PinAuthorizer{CredentialStore = credentials});
				// Follows a fixed user id; the returned friendship is not checked, so any call
				// that does not throw reports true.
				var follow = await twitterCtx.CreateFriendshipAsync(87487408ul,
					true);

				return true;
			} catch (Exception ex) {
				// Failures are reported to Xamarin.Insights and turned into false instead of
				// reaching the caller.
				Xamarin.Insights.Report(ex);
				return false;
			}
		}

		public async Task<bool> TwitterShare(string tweetText)
		{
			try {
			var credentials = new LinqToTwitter.InMemoryCredentialStore{
				ConsumerKey = App.TwitterAccount.ConsumerKey, 
				ConsumerSecret = App.TwitterAccount.ConsumerSecret,
				OAuthToken = App.TwitterAccount.OAuthToken, 
				OAuthTokenSecret = App.TwitterAccount.OAuthTokenSecret};

			var twitterCtx = new LinqToTwitter.TwitterContext(new LinqToTwitter.PinAuthorizer{CredentialStore = credentials});
			// The returned tweet is not inspected; success means only that no exception was
			// thrown.
			var tweet = await twitterCtx.TweetAsync(tweetText);

				return true;

			} catch (Exception ex) {
				Xamarin.Insights.Report(ex);
				return false;
			}
		}

		public async Task<bool> ShareReview(string token, string reviewText){
			try {
			// A non-empty token selects Facebook and an empty one selects Twitter; a null token
			// also takes the Facebook branch, because null is not equal to "".
			if (token != "") {


					bool res = false;
					// Appends Strings.FacebookShareText to the review and posts it with a fixed
					// link, using the same fault-to-false pattern as FacebookPost.
					await (new FacebookClient(token)).PostTaskAsync("me/feed", new 
						{ 
							message = reviewText + Strings.FacebookShareText, 
							link = "https://www.luggageshipper.example/"
						}
					).ContinueWith(t => {
						if (!t.IsFaulted)
						{
							res = true;
						}
					});

					return res;
				} else {
					var credentials = new LinqToTwitter.InMemoryCredentialStore{
						ConsumerKey = App.TwitterAccount.ConsumerKey, 
						ConsumerSecret = App.TwitterAccount.ConsumerSecret,
						OAuthToken = App.TwitterAccount.OAuthToken, 
						OAuthTokenSecret = App.TwitterAccount.OAuthTokenSecret};

					var twitterCtx = new LinqToTwitter.TwitterContext(new LinqToTwitter.PinAuthorizer{CredentialStore = credentials});

					// On Twitter, the review is followed by Strings.TwitterShareText in one tweet.
					var tweet = await twitterCtx.TweetAsync(reviewText + Strings.TwitterShareText);

					return true;
				}
			} catch (Exception ex) {
				Xamarin.Insights.Report(ex);
				return false;
			}	
		}

	}
}
