using System;
using System.Collections.Generic;

namespace ElmeVik.ApiService
{
    /// <summary>
    /// The journey track history. The order in which these are sent by the API,
    /// are the order in which they need to be diplayed in the UI.
    /// </summary>
    public class TrackingItem
    {
        /// <summary>
        /// This is the name of the status for the order. 
        /// </summary>
        public string StatusName { get; set; }

        /// <summary>
        /// When the status update was received. 
        /// </summary>
        public DateTime? EventDateTime { get; set; }

        /// <summary>
        /// Where the event happened. There is no location for the first item
        /// in the journey events - the user is at home, in possesion of their
        /// bags.
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// Is true when the parcel is past the current item.  So the parcel
        /// has already completed the stage represented by this tracking item.
        /// </summary>
        public bool IsCompleted { get; set; }
    }

    /// <summary>
    /// The ordered list of journey tracking events.
    /// </summary>
    public class TrackingResponse
    {
        /// <summary>
        /// An ordered collection of journey events.
        /// </summary>
        public ICollection<TrackingItem> TrackingItems { get; set; }
    }
}
