/*
 * Defines asynchronous account calls against the web API, using request and response types from
 * ElmeVik.ApiService. It covers sign-in, sign-out, registration, password recovery, rewards and
 * bonuses, reading and updating the account, and sharing on Twitter and Facebook.
 * AuthenticateAccount returns a string and takes the mobile OS as an integer code.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ElmeVik.ApiService;

namespace VELNENIX
{
    public interface IWebAccount
    {
        Task<string> AuthenticateAccount(string email, string password, int mobileOS);
        Task<bool> LogOut();
        Task<string> RegisterUser(RegisterRequest request);
        Task<ICollection<ReasonForUsingUs>> ReasonsForUsingUs();
        Task<FogottenPasswordResponse> ForgottenPassword(string email);
        Task<GetRewardsResponse> GetRewards();
        Task<bool> ApplyBonus(BonusType bonusType);
        Task<Account> GetAccount();
        Task<UpdateAccountResponse> UpdateAccount(bool updateEmail, string email, bool updateFullName, string fullname, bool updatePassword, string newPassword);
        Task<bool> TwitterFollow();
        Task<bool> TwitterShare(string tweetText);
        Task<bool> FacebookPost(string token, string additionalText, string affiliateLink);
        Task<bool> ShareReview(string token, string reviewText);
        Task<AppData> GetKeys();
    }
}
