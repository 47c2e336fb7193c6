namespace ElmeVik.ApiService
{
    /// <summary>
    /// Holds only the fields that UpdateAccountRequest can change.
    /// </summary>
    public class GetAccountResponse
    {
        /// <summary>
        /// The user's email address.
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        /// The user's full name.
        /// </summary>
        public string FullName { get; set; }
    }
}
