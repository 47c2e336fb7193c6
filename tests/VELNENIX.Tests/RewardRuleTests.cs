// The rules the reward and sharing jobs rest on, through the app's own classes in this process:
// a failed post or follow shows its error and applies no bonus; a bonus already applied is refused; the
// points text for none and for some points.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using ElmeVik.ApiService;
using Xunit;

namespace VELNENIX.Tests
{
    [Collection(InProcess.Collection)]
    public class RewardRuleTests
    {
        public RewardRuleTests() => InProcess.Init();

        /// <summary>Starts a server and signs <paramref name="email"/> in through AccountService.</summary>
        static async Task<ElmeVikApi.Server> SignedIn(string email, string password)
        {
            var server = await Head.StartServerAsync();
            Keys.WebServiceHost = server.Url;
            Assert.True(await AccountService.Instance.Login(new Account { Email = email, Password = password }));
            return server;
        }

        static BonusType[] Applied(ElmeVikApi.Server server, string email)
        {
            lock (server.Store) return server.Store.FindByEmail(email).AppliedBonuses.ToArray();
        }

        [Fact]
        public async Task A_failed_post_or_follow_shows_its_error_and_applies_no_bonus()
        {
            await using var server = await SignedIn("jane.traveller@example.com", "secret123");

            // Facebook refuses a post without an access token.
            var shown = await InProcess.Shown(() => new ShareUsViewModel().ExecuteFacebookPost("", "text", "https://link.example/"));
            Assert.Equal(new[] { "[success] " + Strings.SharingMessage, "[error] " + Strings.FacebookPostError }, shown);

            // Twitter refuses a follow or tweet from an account without its OAuth token.
            // (App.TwitterAccount set as the sign-in would, without building an App here.)
            var twitterAccount = typeof(App).GetField("_TwitterAccount", BindingFlags.NonPublic | BindingFlags.Static);
            var before = twitterAccount.GetValue(null);
            twitterAccount.SetValue(null, new TwitterAccount { Status = "success", ConsumerKey = "key", ConsumerSecret = "secret" });
            try
            {
                shown = await InProcess.Shown(() => new MyAccountViewModel().ExecuteTwitterFollow());
                Assert.Equal(new[] { "[success] " + Strings.FollowMessage, "[error] " + Strings.FollowError }, shown);
                shown = await InProcess.Shown(() => new HomeViewModel().ExecuteTwitterShare("tweet"));
                Assert.Equal(new[] { "[success] " + Strings.SharingMessage, "[error] " + Strings.TweetError }, shown);
            }
            finally { twitterAccount.SetValue(null, before); }

            Assert.Empty(Applied(server, "jane.traveller@example.com"));
        }

        [Fact]
        public async Task A_bonus_already_applied_is_refused()
        {
            // Sam's TwitterFollow is applied in the seed.
            await using var server = await SignedIn("sam.newman@example.com", "password1");
            var account = AccountService.Instance;

            Assert.False(await account.ApplyBonus(BonusType.TwitterFollow));
            Assert.True(await account.ApplyBonus(BonusType.FacebookShare));
            Assert.False(await account.ApplyBonus(BonusType.FacebookShare));
            Assert.Equal(new[] { BonusType.TwitterFollow, BonusType.FacebookShare }, Applied(server, "sam.newman@example.com"));
        }

        [Fact]
        public async Task The_points_text_reads_none_or_the_points_and_their_value()
        {
            await using var server = await SignedIn("jane.traveller@example.com", "secret123");
            var shareUs = new ShareUsViewModel();
            await shareUs.ExecutableFetchAvailableBonusesCommand();
            Assert.Equal("You haven't earned any points yet", shareUs.AvailablePointsText);

            Assert.True(await AccountService.Instance.ApplyBonus(BonusType.TwitterShare));
            await shareUs.ExecutableFetchAvailableBonusesCommand();
            Assert.Equal("You’ve earned 50pts worth £0.50 off your next order", shareUs.AvailablePointsText);
            var myAccount = new MyAccountViewModel();
            await myAccount.ExecutableFetchAvailableBonusesCommand();
            Assert.Equal("You’ve earned 50pts worth £0.50 off your next order", myAccount.AvailablePointsText);
        }
    }
}
