using System;
using System.Collections.Generic;
using System.Linq;

namespace ElmeVik.ApiService
{
    /// <summary>
    /// Users earn points, which are tracked as Rewards.
    /// 
    /// The user can also see how many FaceBook, Twitter followers and the number of reviews the user has
    /// submitted.
    /// 
    /// For each FaceBook, Twitter share and reviews submitted bonus points are given to the user.
    /// </summary>
    public class GetRewardsResponse
    {
        /// <summary>
        /// The total number of reward points that are currently available for the user.
        /// </summary>
        public int TotalPointsAvailable { get; set; }

        /// <summary>
        /// The value of the TotalPointsAvailabe in the user's local currency.
        /// 
        /// https://en.wikipedia.org/wiki/ISO_4217
        /// </summary>
        public decimal AvailablePointsValue { get; set; }

        /// <summary>
        /// The local currency format, which is a combination of the 
        /// culture code and the currency symbol.
        /// </summary>
        public CurrencyFormat Currency { get; set; }

        /// <summary>
        /// The bonuses that the user can earn and the points available from each.
        /// </summary>
        public ICollection<Bonus> AvailableBonuses { get; set; }

        /// <summary>
        /// Users can earn rewards from referring sales, by using their personal affiliate URL.
        /// Each time a person uses that URL to book one of our services, the user earns points.
        /// </summary>
        public string AffiliateUrl { get; set; }
    }

    /// <summary>
    /// The type of bonus and the number of points available from it.
    /// </summary>
    public class Bonus
    {
        /// <summary>
        /// The bonus this entry describes. It is one of the values from GetValidTypesForVersion.
        /// </summary>
        public BonusType Type { get; set; }
        /// <summary>
        /// The number of points earned for this bonus. These points are added to
        /// TotalPointsAvailable.
        /// </summary>
        public int Points { get; set; }

        /// <summary>
        /// Returns the bonus types that are valid for the specified version.
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public static ICollection<BonusType> GetValidTypesForVersion(string version)
        {
            // A version that is null, blank or not numeric parses as 0.0, and the full list below
            // is still returned.
            var major = Version.GetMajorVersion(version);
            var minor = Version.GetMinorVersion(version);

            // A new List is built on every call, so callers can change the result without
            // affecting later calls.
            var valid = new List<BonusType>();
            
            valid.Add(BonusType.FacebookShare);
            valid.Add(BonusType.FacebookLike);
            valid.Add(BonusType.TwitterShare);
            valid.Add(BonusType.TwitterFollow);
            valid.Add(BonusType.ReviewShare);

            // The five types are always returned in enum order, whatever version is passed in.
            return valid;
        }
    }
}
