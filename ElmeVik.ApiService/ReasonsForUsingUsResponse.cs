using System.Collections.Generic;

namespace ElmeVik.ApiService
{
    /// <summary>
    /// Each reason has a unique identifier, a displayable name and a priority.
    /// The reasons are returned so the client is sorted by priority ascending.
    /// 
    /// When signing up the id of the reason must be specified. The description 
    /// of the reason should be displayed to the end user.
    /// </summary>
    public class ReasonsForUsingUsResponse
    {
        /// <summary>
        /// The reasons for using us.
        /// </summary>
        public ICollection<ReasonForUsingUs> Reasons { get; set; }
    }
}
