namespace ElmeVik.ApiService
{
    /// <summary>
    /// Carries the pair that the client needs to format AvailablePointsValue in GetRewardsResponse.
    /// </summary>
    public class CurrencyFormat
    {
        /// <summary>
        /// The culture code to use for currency formatting.
        /// </summary>
        public string CultureCode { get; set; }
        /// <summary>
        /// The currency symbol for the culture.
        /// </summary>
        public string Symbol { get; set; }
    }
}
