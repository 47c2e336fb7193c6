using System.Collections.Generic;

namespace ElmeVik.ApiService
{
    /// <summary>
    /// Orders that are in a state where the user needs to perform some
    /// additional actions, or simply track the current progress.
    /// </summary>
    public class CurrentOrdersResponse
    {
        /// <summary>
        /// The collection of journeys that are in progress.
        /// </summary>
        public ICollection<JourneyDetail> Journeys { get; set; }
    }
}
