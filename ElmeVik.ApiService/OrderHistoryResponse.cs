using System.Collections.Generic;

namespace ElmeVik.ApiService
{
    /// <summary>
    /// Orders that are in a completed state.  All orders can be returned,
    /// but the UI will always display the past orders to the user.
    /// </summary>
    public class OrderHistoryResponse
    {
        /// <summary>
        /// The collection of journeys that are completed.
        /// </summary>
        public ICollection<JourneySummary> Journeys { get; set; }
    }
}
