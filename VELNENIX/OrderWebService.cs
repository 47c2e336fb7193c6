/*
 * Calls the server's order endpoints through one HttpClient that every instance shares. Each
 * method first rewrites that client's default headers through SetHeaders, which reads the
 * signed-in account's token at that moment. It then sends either a GET with query values or a POST
 * of a JSON request body to Keys.WebServiceHost plus a fixed path. On a success status the body is
 * deserialised with ReadSingleAsync; on any other status an Exception is thrown whose message
 * holds the status number and reason phrase.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ElmeVik.ApiService;

namespace VELNENIX
{
	public class OrderWebService : IWebOrder
	{
		/// <summary>
		/// These fields are static, so all OrderWebService instances share one handler, one client
		/// and one set of default headers; a header set for one call stays in place for every later
		/// call.
		/// </summary>
		static HttpClientHandler handler = new HttpClientHandler();
		static HttpClient client = new HttpClient(handler);

		public OrderWebService ()
		{
		}

		/// <summary>JSON, and the signed-in account's token as the Basic user name, as AccountWebService sends them.</summary>
		static void SetHeaders()
		{
			client.DefaultRequestHeaders.Accept.Clear();
			client.DefaultRequestHeaders.Accept.Add (new MediaTypeWithQualityHeaderValue ("application/json"));
			// The colon leaves the password part empty; because the token is read on every call,
			// signing in or out between calls changes the header.
			string creds = Convert.ToBase64String(Encoding.UTF8.GetBytes(AccountService.Instance.AuthenticationToken + ":"));
			client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", creds );
		}

		public async Task<ICollection<JourneySummary>> OrderHistory()
		{
			SetHeaders();

			// The path is appended as plain text, so a trailing slash on Keys.WebServiceHost would
			// give a double slash before "order".
			HttpResponseMessage response = await client.GetAsync(new Uri(Keys.WebServiceHost + "/order/OrderHistory"));

			if (response.IsSuccessStatusCode)
			{
				var data = await response.ReadSingleAsync<OrderHistoryResponse>();

				return data.Journeys;
			}
			else
			{
				// For example, a 401 Unauthorized reply throws with the message "401
				// (Unauthorized)".
				throw new Exception(string.Format("{0} ({1})", (int)response.StatusCode, response.ReasonPhrase));
			}
		}

		public async Task<ICollection<JourneyDetail>> CurrentOrders()
		{
			SetHeaders();

			HttpResponseMessage response = await client.GetAsync(new Uri(Keys.WebServiceHost + "/order/CurrentOrders"));

			if (response.IsSuccessStatusCode)
			{
				var data = await response.ReadSingleAsync<CurrentOrdersResponse>();

				return data.Journeys;
			}
			else
			{
				throw new Exception(string.Format("{0} ({1})", (int)response.StatusCode, response.ReasonPhrase));
			}
		}

		public async Task<ICollection<TrackingItem>> Tracking(int journeyId)
		{
			SetHeaders();

			TrackingRequest request = new TrackingRequest();
			request.JourneyId = journeyId;

			// The id is written into the journeyid query value; for example, journeyId 42 requests
			// /order/Tracking?journeyid=42.
			HttpResponseMessage response = await client.GetAsync(new Uri(string.Format(Keys.WebServiceHost + "/order/Tracking?journeyid={0}", request.JourneyId)));

			if (response.IsSuccessStatusCode)
			{
				var data = await response.ReadSingleAsync<TrackingResponse>();

				return data.TrackingItems;
			}
			else
			{
				throw new Exception(string.Format("{0} ({1})", (int)response.StatusCode, response.ReasonPhrase));
			}
		}

		public async Task<bool> Review(int journeyId, string displayName, int rateBookingProcess, int rateCustomerServicesStaff, int rateService, int rateValue, bool deliveredOnTime, bool hadProblem, string problemDescription, bool recommendUs, string title, string description)
		{
			SetHeaders();

			ReviewRequest request = new ReviewRequest();
			request.JourneyId = journeyId;
			request.DisplayName = displayName;
			request.RateBookingProcess = rateBookingProcess;
			request.RateCustomerServicesStaff = rateCustomerServicesStaff;
			request.RateService = rateService;
			request.RateValue = rateValue;
			request.DeliveredOnTime = deliveredOnTime;
			request.HadProblem = hadProblem;
			request.ProblemDescription = problemDescription;
			request.RecommendUs = recommendUs;
			request.Title = title;
			request.Description = description;

			// The request is serialised with Newtonsoft.Json's defaults, so property names go out
			// exactly as the request class spells them.
			var content = new StringContent(JsonConvert.SerializeObject(request), System.Text.Encoding.UTF8, "application/json");
			HttpResponseMessage response = await client.PostAsync(new Uri(Keys.WebServiceHost + "/order/Review"), content);

			if (response.IsSuccessStatusCode)
			{
				// The success body is a bare JSON true or false, which becomes the result.
				var data = await response.ReadSingleAsync<bool>();

				return data;
			}
			else
			{
				throw new Exception(string.Format("{0} ({1})", (int)response.StatusCode, response.ReasonPhrase));
			}
		}

		public async Task<bool> UploadDocuments(int journeyId, ICollection<UploadDocument> documents)
		{
			SetHeaders();

			UploadDocumentsRequest request = new UploadDocumentsRequest();
			request.JourneyId = journeyId;
			request.Documents = documents;

			var content = new StringContent(JsonConvert.SerializeObject(request), System.Text.Encoding.UTF8, "application/json");
			HttpResponseMessage response = await client.PostAsync(new Uri(Keys.WebServiceHost + "/order/UploadDocuments"), content);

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
	}
}
