/*
 * Social actions that earn bonus points; ApplyBonusRequest sends one.
 */
namespace ElmeVik.ApiService
{
    public enum BonusType
    {
        FacebookShare = 1,
        FacebookLike = 2,
        TwitterShare = 3,
        TwitterFollow = 4,
        ReviewShare = 5
    }
}
