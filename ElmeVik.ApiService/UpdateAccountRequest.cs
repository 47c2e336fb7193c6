using System.ComponentModel.DataAnnotations;

namespace ElmeVik.ApiService
{
    /// <summary>
    /// Each optional field is paired with an Update flag. A field is applied only when its flag is
    /// true, so a null or absent field never clears a stored value.
    /// </summary>
    public class UpdateAccountRequest
    {
        /// <summary>
        /// Field validation doesn't validate against a variable null.
        /// If not all of the fields are supplied required validation fails when
        /// they were actually optional.  So all non mandatory fields have to have a 
        /// related boolean to declare that they should be updated.
        /// 
        /// If this value is false the Email wont be modified.
        /// </summary>
        [Required]
        [Display(Name = "Update Email")]
        public bool UpdateEmail { get; set; }

        /// <summary>
        /// The user's new email address.
        /// This must be a valid email address.
        /// 
        /// The minimum length is 5 characters.
        /// The maximum length is 512 characters.
        /// </summary>
        [Display(Name = "Email")]
        [EmailAddress]
        [StringLength(512, MinimumLength = 5)]
        public string Email { get; set; }

        /// <summary>
        /// Field validation doesn't validate against a variable null.
        /// If not all of the fields are supplied required validation fails when
        /// they were actually optional.  So all non mandatory fields have to have a 
        /// related boolean to declare that they should be updated.
        /// 
        /// If this value is false the name wont be modified.
        /// </summary>
        [Required]
        [Display(Name = "Update Full Name")]
        public bool UpdateFullName { get; set; }

        /// <summary>
        /// The user's new name.
        /// 
        /// The minimum length is 4 character.
        /// The maximum length is 64 characters.
        /// </summary>
        [Display(Name = "Full Name")]
        [StringLength(64, MinimumLength = 4)]
        public string FullName { get; set; }

        /// <summary>
        /// Field validation doesn't validate against a variable null.
        /// If not all of the fields are supplied required validation fails when
        /// they were actually optional.  So all non mandatory fields have to have a 
        /// related boolean to declare that they should be updated.
        /// 
        /// If this value is false the password wont be modified.
        /// </summary>
        [Required]
        [Display(Name = "Update Password")]
        public bool UpdatePassword { get; set; }

        /// <summary>
        /// The user's new password.
        /// 
        /// The minimum length is 4 character.
        /// The maximum length is 64 characters.
        /// </summary>
        [StringLength(64, MinimumLength = 4)]
        [Display(Name = "Password")]
        public string NewPassword { get; set; }
    }
}
