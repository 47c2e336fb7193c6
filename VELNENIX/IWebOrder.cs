/*
 * Defines asynchronous order calls against the web API. It lists past and current journeys, gets
 * tracking for one journey, reviews a journey and uploads documents to it. Tracking, Review and
 * UploadDocuments each take a journey id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ElmeVik.ApiService;

namespace VELNENIX
{
    public interface IWebOrder
    {
        Task<ICollection<JourneySummary>> OrderHistory();
        Task<ICollection<JourneyDetail>> CurrentOrders();
        Task<ICollection<TrackingItem>> Tracking(int journeyId);
        /// <summary>
        /// A review carries four integer ratings, yes/no flags and free text for one journey.
        /// </summary>
        Task<bool> Review(int journeyId, string displayName, int rateBookingProcess, int rateCustomerServicesStaff, int rateService, int rateValue, bool deliveredOnTime, bool hadProblem, string problemDescription, bool recommendUs, string title, string description);
        Task<bool> UploadDocuments(int journeyId, ICollection<UploadDocument> documents);
    }
}
