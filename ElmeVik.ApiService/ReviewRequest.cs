using System;
using System.ComponentModel.DataAnnotations;

namespace ElmeVik.ApiService
{
    /// <summary>
    /// Each rating accepts 1 to 5 inclusive. Because an omitted rating arrives as 0, a missing
    /// score fails Range rather than Required.
    /// </summary>
    public class ReviewRequest
    {
        /// <summary>
        /// The Journey ID we are uploading the rewview on.
        /// This is required.
        /// </summary>
        [Required]
        [Display(Name = "Journey Id")]
        public int JourneyId { get; set; }

        /// <summary>
        /// The user display name we would like to show on the review.
        /// This is required.
        /// 
        /// The minimum length is 4 character.
        /// The maximum length is 64 characters.
        /// </summary>
        [Required]
        [StringLength(64, MinimumLength = 4)]
        [Display(Name = "Display Name")]
        public string DisplayName { get; set; }

        /// <summary>
        /// How do you rate the booking process on a scale between 1 and 5.
        /// This is required.
        /// </summary>
        [Display(Name = "Rate Booking Process")]
        [Required]
        [Range(1, 5)]
        public int RateBookingProcess { get; set; }

        /// <summary>
        /// How do you rate our customer services staff on a scale between 1 and 5.
        /// This is required.
        /// </summary>
        [Display(Name = "Rate Customer Services Staff")]
        [Required]
        [Range(1, 5)]
        public int RateCustomerServicesStaff { get; set; }

        /// <summary>
        /// How do you rate our service on a scale between 1 and 5.
        /// This is required.
        /// </summary>
        [Display(Name = "Rate Service")]
        [Range(1, 5)]
        [Required]
        public int RateService { get; set; }

        /// <summary>
        /// How do you rate the value on a scale between 1 and 5.
        /// This is required.
        /// </summary>
        [Display(Name = "Rate Value")]
        [Required]
        [Range(1, 5)]
        public int RateValue { get; set; }

        /// <summary>
        /// Did your goods arrive on time.
        /// This is required.
        /// </summary>
        [Required]
        [Display(Name = "Delivered On Time")]
        public bool DeliveredOnTime { get; set; }

        /// <summary>
        /// Did you have a problem with your order.
        /// This is required.
        /// </summary>
        [Display(Name = "Had Problem")]
        [Required]
        public bool HadProblem { get; set; }

        /// <summary>
        /// What was the problem, if you selected yes to the problem question.
        /// This is optional.
        /// </summary>
        [Display(Name = "Problem Description")]
        public string ProblemDescription { get; set; }

        /// <summary>
        /// Would you recommend us.
        /// This is required.
        /// </summary>
        [Display(Name = "Would You Recommend Us")]
        [Required]
        public bool RecommendUs { get; set; }

        /// <summary>
        /// The user's review title, which is a one line summary of their review.
        /// This is required.
        /// 
        /// The minimum length is 5 characters.
        /// The maximum length is 64 characters.
        /// </summary>
        [Required]
        [Display(Name = "Your Review Title")]
        [StringLength(64, MinimumLength = 5)]
        public string Title { get; set; }

        /// <summary>
        /// The user's review description. 
        /// This is optional.
        /// </summary>
        [Display(Name = "Your Review")]
        public string Description { get; set; }
    }
}
