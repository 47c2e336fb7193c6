/*
 * Keeps the latest order data in one shared instance. Each Get method awaits the IWebOrder
 * service, stores a non-null result in the matching property and returns true. On an exception it
 * reports to Xamarin.Insights, sets that property to null and returns false. A null result returns
 * false but leaves the earlier value in place. Review and document uploads pass the service's
 * answer straight through.
 */
using System;
using System.Collections.Generic;
using ElmeVik.ApiService;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Net.Http;
using Newtonsoft.Json;

namespace VELNENIX
{
	public class OrderService 
	{
		private static OrderService instance;
		public ICollection<JourneySummary> OrderHistory { get; set; }
		public ICollection<JourneyDetail> CurrentOrders { get; set; }
		public ICollection<TrackingItem> TrackingItems { get; set; }
		public ICollection<string> UploadInstructions { get; set;}

		public static OrderService Instance 
		{
			get
			{
				if (instance == null)
				{
					instance = new OrderService ();
				}
				return instance;
			}
		}
		/// <summary>
		/// Creates its own OrderWebService; since the constructor is private, Instance gives the
		/// only OrderService and therefore the only service object.
		/// </summary>
		protected readonly IWebOrder service = new OrderWebService();
		private OrderService ()
		{
		}

		public async Task<bool> GetOrderHistory()
		{
			try {
				var result = await service.OrderHistory();

				// A null result keeps the previous OrderHistory.
				if (result  != null)
				{
					OrderHistory = result;
					return true;
				}
				return false;
			} catch (Exception ex) {
				Xamarin.Insights.Report(ex);
				OrderHistory = null;
				return false;
			}
		}

		public async Task<bool> GetCurrentOrders()
		{
			try {
				var result = await service.CurrentOrders();


				if (result  != null)
				{
					CurrentOrders = result;
					return true;
				}
			} catch (Exception ex) {
				Xamarin.Insights.Report(ex);
				CurrentOrders = null;
				return false;
			}
			return false;
		}

		public async Task<bool> GetOrderTracking(int journeyId)
		{
			try {
				// TrackingItems holds only the most recently requested journey; results are not
				// kept per journeyId.
				var result = await service.Tracking(journeyId);


				if (result  != null)
				{
					TrackingItems = result;
					return true;
				}
			} catch (Exception ex) {
				Xamarin.Insights.Report(ex);
				TrackingItems = null;
				return false;
			}
			return false;
		}

		public async Task<bool> SubmitReview(ReviewRequest review)
		{
			try {
				// Unpacks the ReviewRequest into positional arguments, so this order must match
				// the parameter order of IWebOrder.Review.
				return await service.Review(review.JourneyId,
					review.DisplayName,
					review.RateBookingProcess,
					review.RateCustomerServicesStaff,
					review.RateService,
					review.RateValue,
					review.DeliveredOnTime,
					review.HadProblem,
					review.ProblemDescription,
					review.RecommendUs,
					review.Title,
					review.Description);

			} catch (Exception ex) {
				Xamarin.Insights.Report(ex);
				// A failed review also clears CurrentOrders.
				CurrentOrders = null;
				return false;
			}
		}

		public async Task<bool> UploadDocuments(UploadDocumentsRequest documents)
		{
			try {
				return await service.UploadDocuments(documents.JourneyId, documents.Documents);

			} catch (Exception ex) {
				Xamarin.Insights.Report(ex);
				// A failed upload likewise sets CurrentOrders to null.
				CurrentOrders = null;
				return false;
			}
		}
	}
}
