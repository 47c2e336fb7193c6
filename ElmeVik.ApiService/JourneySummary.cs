using System;
using System.Linq;

namespace ElmeVik.ApiService
{
    /// <summary>
    /// A journey is the result of booking, paying for and then recording the details
    /// about packages that you need to send.  The DTO responsible for returning
    /// status information about a journey is a summary object.
    /// 
    /// The summary object is used to display information in a list view.
    /// The detail object is returned for a specific JourneyId.
    /// </summary>
    public class JourneySummary
    {
        /// <summary>
        /// The unique reference code that is associated with the journey.
        /// </summary>
        public string OrderReference { get; set; }
        /// <summary>
        /// The unique Journey identifier.
        /// </summary>
        public int JourneyId { get; set; }
        /// <summary>
        /// The status of the journey that can be displayed to the user.
        /// </summary>
        public string StatusName { get; set; }
        /// <summary>
        /// The date the parcels need to be collected.
        /// </summary>
        public DateTime CollectionDate { get; set; }
        /// <summary>
        /// Only valid when the Journey has been completed successfully.
        /// </summary>
        public DateTime? TimeDelivered { get; set; }
        /// <summary>
        /// The address of where the packages need to be collected from.
        /// </summary>
        public AddressSummary Origin { get; set; }
        /// <summary>
        /// The address of where the packages need to be delivered to.
        /// </summary>
        public AddressSummary Destination { get; set; }
        /// <summary>
        /// The number of bags that are part of the Journey.
        /// </summary>
        public int NumberOfBags { get; set; }
        /// <summary>
        /// Indicates if the user can leave a review on the service that they have accessed.
        /// 
        /// eg. The user has received their package so the related journey, can be reviewed.
        /// Once a user has reviewed a journey it can no longer be reviewed.
        /// </summary>
        public bool RequestReview { get; set; }
    }
}
