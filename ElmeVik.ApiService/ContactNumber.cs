namespace ElmeVik.ApiService
{
    /// <summary>
    /// Send PhoneNumber together with CountryIso so that a local-format number can still be
    /// dialled.
    /// </summary>
    public class ContactNumber
    {
        /// <summary>
        /// The contact number that only numbers,
        /// spaces and dashes in.
        /// </summary>
        public string PhoneNumber { get; set; }

        /// <summary>
        /// The ISO 3166-2 two letter Alpha 2 code for the
        /// country the contact number is associated to.
        /// Useful for generating a phonetic dialer input.
        /// </summary>
        public string CountryIso { get; set; }

        /// <summary>
        /// The extra text that we need to display to the customer about the phone number.
        /// 
        /// eg. This number is only available between 1pm and 5pm on all weekdays.
        /// </summary>
        public string Description { get; set; }
    }
}
