using System.ComponentModel.DataAnnotations;

namespace ElmeVik.ApiService
{
    /// <summary>
    /// Sign-up payload. DataAnnotations checks the string limits. Required on the int, bool and
    /// enum members always passes, because those values can never be null.
    /// </summary>
    public class RegisterRequest
    {
        /// <summary>
        /// The user's email address.  This is required.
        /// This must be a valid email address.
        /// 
        /// The minimum length is 5 characters.
        /// The maximum length is 512 characters.
        /// </summary>
        [EmailAddress]
        [StringLength(512, MinimumLength = 5)]
        [Display(Name = "Email")]
        [Required]
        public string Email { get; set; }

        /// <summary>
        /// The user's full name.  This is required.
        /// 
        /// The minimum length is 4 character.
        /// The maximum length is 64 characters.
        /// </summary>
        [StringLength(64, MinimumLength = 4)]
        [Display(Name = "Full Name")]
        [Required]
        public string FullName { get; set; }

        /// <summary>
        /// The user's password.  This is required.
        /// 
        /// The minimum length is 4 character.
        /// The maximum length is 64 characters.
        /// </summary>
        [StringLength(64, MinimumLength = 4)]
        [Display(Name = "Password")]
        [Required]
        public string Password { get; set; }

        /// <summary>
        /// The reason why the user is registering to use the application.
        /// This is required.
        /// </summary>
        [Display(Name = "Reason for using us")]
        [Required]
        public int ReasonForUsingUs { get; set; }

        /// <summary>
        /// Does the user want to subscribe to our newsletter.
        /// This is false by default.
        /// </summary>
        [Display(Name = "Subscribe to out newsletter")]
        public bool SubsribeToNewsletter { get; set; }

        /// <summary>
        /// A unique identifier (per device) where the user is trying to login at.
        /// This is required.
        /// 
        /// The minimum length is 1 character.
        /// The maximum length of 512 characters.
        /// </summary>
        [StringLength(512, MinimumLength = 1)]
        [Display(Name = "Device Id")]
        [Required]
        public string DeviceId { get; set; }

        /// <summary>
        /// The mobile OS that the user is using to login.
        /// This is required.
        /// </summary>
        [Display(Name = "Mobile OS")]
        [Required]
        public MobileOS MobileOS { get; set; }
    }
}
