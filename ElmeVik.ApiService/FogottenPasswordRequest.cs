namespace ElmeVik.ApiService
{
    /// <summary>
    /// Asks for a password reset for the account with this email address.
    /// </summary>
    public class FogottenPasswordRequest
    {
        public string Email { get; set; }
    }
}
