namespace ElmeVik.ApiService
{
    /// <summary>
    /// Returned after a successful login. The token is what the client sends back as proof of
    /// login.
    /// </summary>
    public class LoginResponse
    {
        /// <summary>
        /// The authentication token. This is what needs to be passed to the
        /// server as the user logged in token.
        /// </summary>
        public string LoginToken { get; set; }
    }
}
