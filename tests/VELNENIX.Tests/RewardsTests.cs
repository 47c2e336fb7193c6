// Points and bonuses: the points, their value and one row per bonus with its points on the
// no-orders My Bags page, Share Us and My Account, and "You've earned all your rewards" once none is left.
using System.Linq;
using System.Threading.Tasks;
using ElmeVik.ApiService;
using Xunit;

namespace VELNENIX.Tests
{
    public class RewardsTests
    {
        [Fact]
        public async Task Points_and_bonus_rows_show_on_My_Bags_Share_Us_and_My_Account()
        {
            await using var server = await Head.StartServerAsync();
            // Sam has no orders and 25 points (TwitterFollow).
            await using var head = await Head.StartSignedIn(server, "Android", "sam.newman@example.com", "password1");

            var screen = await head.WaitForScreen("label: No Current Orders", 60);
            // On My Bags the line is checked only up to "worth "; the full text, 25 points worth
            // £0.25, is checked on Share Us below.
            Assert.Contains("label: 25\nlabel: MY REWARDS\nlabel: You’ve earned 25pts worth ", screen);
            Assert.Contains("link: Share us now on facebook to earn\nimage: imgFacebookShare\nlink: 50\nlink: PTS", screen);
            Assert.Contains("link: Like us now on facebook to earn\nimage: imgFacebookLike\nlink: 25\nlink: PTS", screen);
            Assert.Contains("link: Share us now on twitter to earn\nimage: imgTwitterShare\nlink: 50\nlink: PTS", screen);
            // TwitterFollow is already applied, so its row is left out while the other three stay.
            Assert.DoesNotContain("Follow us now on twitter", screen);

            head.Send("menu");
            head.Send("tap Share Us");
            screen = await head.WaitForScreen("label: EARN REWARDS");
            Assert.Contains("label: 25\nlabel: MY REWARDS\nlabel: You’ve earned 25pts worth £0.25 off your next order", screen);
            Assert.Contains("link: Share us now on facebook to earn\nimage: imgFacebookShare\nlink: 50\nlink: PTS", screen);
            Assert.Contains("link: Share us now on twitter to earn\nimage: imgTwitterShare\nlink: 50\nlink: PTS", screen);
            Assert.DoesNotContain("Follow us now on twitter", screen);

            // Sam earns every other bonus (another device): 250 points, none left.
            lock (server.Store)
                server.Store.FindByEmail("sam.newman@example.com").AppliedBonuses.AddRange(new[]
                    { BonusType.FacebookShare, BonusType.FacebookLike, BonusType.TwitterShare, BonusType.ReviewShare });

            head.Send("menu");
            head.Send("tap My Account");
            screen = await head.WaitForScreen("label: EARN REWARDS");
            // 25 (TwitterFollow) + 50 (FacebookShare) + 25 (FacebookLike) + 50 (TwitterShare) +
            // 100 (ReviewShare) = 250 points, shown as £2.50, one penny per point.
            Assert.Contains("label: 250\nlabel: MY REWARDS\nlabel: You’ve earned 250pts worth £2.50 off your next order", screen);
            Assert.Contains("label: You've earned all your rewards", screen);
            // With every bonus applied, no "to earn" row is left.
            Assert.DoesNotContain("to earn", screen);

            head.Send("menu");
            head.Send("tap My Bags");
            // My Bags reloads the rewards too and shows the same total and message.
            screen = await head.WaitForScreen("label: No Current Orders");
            Assert.Contains("label: 250\nlabel: MY REWARDS\nlabel: You’ve earned 250pts worth ", screen);
            Assert.Contains("label: You've earned all your rewards", screen);
            Assert.DoesNotContain("to earn", screen);
        }
    }
}
