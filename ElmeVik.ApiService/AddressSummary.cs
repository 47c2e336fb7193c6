namespace ElmeVik.ApiService
{
    /// <summary>
    /// The address of where the packages are collected from or delivered to.
    /// </summary>
    public class AddressSummary
    {
        public string CompanyName { get; set; }
        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public string Line3 { get; set; }
        public string Postcode { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string CountryName { get; set; }
    }
}
