namespace ElmeVik.ApiService
{
    /// <summary>
    /// Each reason has a unique identifier, a displayable name and a priority.
    /// The reasons are returned so the client is sorted by priority ascending.
    /// 
    /// When signing up the id of the reason must be specified. The description 
    /// of the reason should be displayed to the end user.
    /// </summary>
    public class ReasonForUsingUs
    {
        /// <summary>
        /// The unique id that is associated with reason the user has selected
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// The name of the reason that the user selected.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The priority order of the reason that the user selected.
        /// </summary>
        public int Priority { get; set; }
    }
}
