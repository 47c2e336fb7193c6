using System;
using System.ComponentModel.DataAnnotations;

namespace ElmeVik.ApiService
{
    /// <summary>
    /// Has no settable fields, so the version sent is always the one this library was built with.
    /// </summary>
    public class GetRewardsRequest
    {
        /// <summary>
        /// The API version.  This is required.
        /// 
        /// The minimum length is 3 character.
        /// The maximum length is 64 characters.
        /// </summary>
        [Required]
        [Display(Name = "Api Version")]
        [StringLength(64, MinimumLength = 3)]
        public string ApiVersion 
        { 
            get 
            {
                // This evaluates to "1.0", which is 3 characters long and meets the StringLength
                // minimum.
                return Version.VersionNumber;
            } 
        }
    }
}
