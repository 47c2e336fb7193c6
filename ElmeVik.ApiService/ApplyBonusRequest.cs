using System;
using System.ComponentModel.DataAnnotations;

namespace ElmeVik.ApiService
{
    /// <summary>
    /// The bonus type should be one of those returned by Bonus.GetValidTypesForVersion. An omitted
    /// value arrives as 0 and still passes Required.
    /// </summary>
    public class ApplyBonusRequest
    {
        /// <summary>
        /// The type of bonus to apply to the user.
        /// This is required.
        /// </summary>
        [Display(Name = "Bonus Type")]
        [Required]
        public BonusType BonusType { get; set; }
    }
}
