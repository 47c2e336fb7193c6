using System.ComponentModel.DataAnnotations;

namespace ElmeVik.ApiService
{
    /// <summary>
    /// Only the integer id is checked. Required on an int always passes, so a missing id arrives as
    /// 0.
    /// </summary>
    public class TrackingRequest
    {
        /// <summary>
        /// The Journey Id.
        /// This is required.
        /// </summary>
        [Required]
        [Display(Name = "Password")]
        public int JourneyId { get; set; }
    }
}
