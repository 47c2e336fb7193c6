namespace ElmeVik.ApiService
{
    /// <summary>
    /// The reply is the same whether or not the email belongs to an account.
    /// </summary>
    public class FogottenPasswordResponse
    {
        /// <summary>
        /// A value indicating if the forgotten password request event succeeded.
        /// Even if the account does not exist, this value will indicate true.
        /// There is no way to test server side if the EmailAddress is associated with an
        /// account.
        /// </summary>
        public bool Successful { get; set; }
        /// <summary>
        /// A message that can be displayed to indicate to the user what is happening.
        /// If there is an error then this will have a message to indicate the issue.
        /// </summary>
        public string Message { get; set; }
    }
}
