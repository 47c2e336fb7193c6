using System.Collections.Generic;

namespace ElmeVik.ApiService
{
    /// <summary>
    /// The current status and any extra information about a specific Journey.
    /// </summary>
    public class JourneyDetail : JourneySummary
    {
        /// <summary>
        /// Each journey has a unique action that the user needs to perform.
        /// 
        /// Once an action has applied to the specific journey this will move
        /// to the CompletedActions collection.
        /// </summary>
        public ICollection<JourneyAction> Actions { get; set; }
        /// <summary>
        /// When a user has performed an action that is completed it
        /// is moved into the CompletedActions collection.
        /// </summary>
        public ICollection<JourneyAction> CompletedActions { get; set; }
        /// <summary>
        /// To add context sensitive help and additional support information
        /// we may need to provide contact numbers, that will vary between countries.  
        /// 
        /// The number will be in the local format, which may mean that we can't add dialer
        /// information.  As long as the format is ok, and we include the ISO country code,
        /// the phonetic dialler should work.
        /// </summary>
        public ICollection<ContactNumber> ContactNumbers { get; set; }
    }
}
