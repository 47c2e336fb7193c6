namespace ElmeVik.ApiService
{
    /// <summary>
    /// When Successful is false, show Message to the user instead of the updated values.
    /// </summary>
    public class UpdateAccountResponse
    {
        /// <summary>
        /// A value indicating if the update account request succeeded.
        /// </summary>
        public bool Successful { get; set; }
        /// <summary>
        /// A message that can be displayed to indicate to the user what is happening.
        /// If there is an error then this will have a message to indicate the issue.
        /// </summary>
        public string Message { get; set; }
    }
}
