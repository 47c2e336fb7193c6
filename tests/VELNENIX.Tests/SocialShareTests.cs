// Sharing for points: share on Facebook, the Facebook like row (the same post), follow on
// Twitter, tweet, through the sign-in, Facebook and Twitter stand-ins, the bonus applied on the
// server; and removing the stored Facebook / Twitter account on My Account.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ElmeVik.ApiService;
using Xunit;

namespace VELNENIX.Tests
{
    public class SocialShareTests
    {
        /// <summary>
        /// Two seeded accounts; SignIn gives Jane "secret123" and every other email "password1".
        /// </summary>
        const string Jane = "jane.traveller@example.com", Sam = "sam.newman@example.com";

        /// <summary>
        /// Starts a signed-in head for the given platform and email, with the password chosen by
        /// the rule above; each caller disposes it with await using.
        /// </summary>
        static Task<Head> SignIn(ElmeVikApi.Server server, string platform, string email) =>
            Head.StartSignedIn(server, platform, email, email == Jane ? "secret123" : "password1");

        /// <summary>
        /// Copies the account's applied bonuses under the store lock, because the server applies
        /// them on its own after a post; the caller checks the array, not the live list.
        /// </summary>
        static BonusType[] Applied(ElmeVikApi.Server server, string email)
        {
            lock (server.Store) return server.Store.FindByEmail(email).AppliedBonuses.ToArray();
        }

        /// <summary>Waits until the server holds the bonus for the account (applying it follows the post).</summary>
        static async Task Applied(ElmeVikApi.Server server, string email, BonusType bonus)
        {
            // Polls every 50 ms, so the bonus has about 600 tries within the 30-second limit
            // before the assertion fails with its name.
            var clock = Stopwatch.StartNew();
            while (Array.IndexOf(Applied(server, email), bonus) < 0)
            {
                Assert.True(clock.Elapsed.TotalSeconds < 30, bonus + " was not applied");
                await Task.Delay(50);
            }
        }

        /// <summary>
        /// The link every share carries is the store's affiliate base URL with the account Id
        /// appended, read under the same lock.
        /// </summary>
        static string Link(ElmeVikApi.Server server, string email)
        {
            lock (server.Store) return server.Store.AffiliateBaseUrl + server.Store.FindByEmail(email).Id;
        }

        [Fact]
        public async Task Share_on_Facebook_posts_the_text_and_link_and_applies_the_bonus_and_Cancel_sends_nothing()
        {
            await using var server = await Head.StartServerAsync();
            await using var head = await SignIn(server, "iOS", Jane);
            // The share text is read once from the store data, and both the popup and the posted
            // message are checked against it.
            var text = server.Store.AppData.FacebookShareText;
            head.Send("tab 1");
            await head.WaitForScreen("label: EARN REWARDS");

            head.Send("tap Share us now on facebook to earn");
            await head.WaitFor("[sign-in] Facebook");
            var popup = await head.WaitForScreen("label: Post to your wall");
            // The popup must show the editor text, the link, Share and Cancel in this order, one
            // per line.
            Assert.Contains("editor editor: " + text + "\nlabel: " + Link(server, Jane) + "\nbutton: Share\nbutton: Cancel", popup);

            // Cancel must return to the rewards screen. Reopening the popup then waits for no
            // second Facebook sign-in.
            head.Send("tap Cancel");
            await head.WaitForScreen("label: EARN REWARDS");
            head.Send("tap Share us now on facebook to earn");
            await head.WaitForScreen("label: Post to your wall");
            // With the popup open a second time, no [facebook] post and no bonus may exist yet,
            // which shows that Cancel sent nothing.
            Assert.DoesNotContain("[facebook]", head.Output);
            Assert.Empty(Applied(server, Jane));

            head.Send("tap Share");
            await head.WaitFor("[facebook] post me/feed: message=" + text + " link=" + Link(server, Jane));
            // The post line appears before the bonus does, so the test polls the server until
            // FacebookShare is applied.
            await Applied(server, Jane, BonusType.FacebookShare);

            // Once the bonus is applied, the rewards screen shows the 50pts credit and no longer
            // offers the Facebook share row.
            head.Send("tab 4");
            var screen = await head.WaitForScreen("label: EARN REWARDS");
            Assert.Contains("label: You’ve earned 50pts worth £0.50 off your next order", screen);
            Assert.DoesNotContain("Share us now on facebook", screen);
        }

        [Fact]
        public async Task The_Facebook_like_row_posts_to_the_wall_for_points()
        {
            await using var server = await Head.StartServerAsync();
            await using var head = await SignIn(server, "Android", Sam);
            // The home screen may take longer to load for this account, so this wait allows 60
            // seconds.
            await head.WaitForScreen("label: No Current Orders", 60);
            // The count is taken before the tap because this test doesn't fix which bonus the like
            // row applies; it only waits for the count to grow.
            var before = Applied(server, Sam).Length;

            head.Send("tap Like us now on facebook to earn");
            await head.WaitFor("[sign-in] Facebook");
            var popup = await head.WaitForScreen("label: Post to your wall");
            Assert.Contains("editor editor: " + server.Store.AppData.FacebookShareText, popup);
            head.Send("tap Share");
            await head.WaitFor("[facebook] post me/feed: message=" + server.Store.AppData.FacebookShareText + " link=" + Link(server, Sam));
            var clock = Stopwatch.StartNew();
            while (Applied(server, Sam).Length == before)
            {
                Assert.True(clock.Elapsed.TotalSeconds < 30, "no bonus applied");
                await Task.Delay(50);
            }
        }

        [Fact]
        public async Task Follow_on_Twitter_follows_and_applies_the_bonus()
        {
            await using var server = await Head.StartServerAsync();
            await using var head = await SignIn(server, "Android", Jane);
            // On Android the rewards screen is reached through the side menu's Share Us row rather
            // than a tab.
            head.Send("menu");
            head.Send("tap Share Us");
            await head.WaitForScreen("label: EARN REWARDS");

            head.Send("tap Follow us now on twitter to earn");
            await head.WaitFor("[sign-in] Twitter");
            await head.WaitForScreen("label: Follow ElmeVik");
            head.Send("tap Confirm");
            // Confirm must send a follow for exactly this account number before the TwitterFollow
            // bonus is awaited.
            await head.WaitFor("[twitter] follow: 87487408");
            await Applied(server, Jane, BonusType.TwitterFollow);
        }

        [Fact]
        public async Task Tweet_sends_the_edited_text_and_applies_the_bonus()
        {
            await using var server = await Head.StartServerAsync();
            await using var head = await SignIn(server, "iOS", Jane);
            var text = server.Store.AppData.TwitterShareText;
            head.Send("tab 4");
            await head.WaitForScreen("label: EARN REWARDS");

            head.Send("tap Share us now on twitter to earn");
            await head.WaitFor("[sign-in] Twitter");
            var popup = await head.WaitForScreen("label: Tweet about ElmeVik");
            // The prefilled tweet is the share text, then a space, then the affiliate link.
            Assert.Contains("editor editor: " + text + " " + Link(server, Jane), popup);

            // The popup caps a tweet at 150 characters.
            var mine = string.Concat(Enumerable.Repeat("Sent my bags ahead with ElmeVik, no queues at all. ", 4)).Trim();
            // Typing replaces the prefilled text with 203 characters (four copies of 51, with the
            // last space trimmed). The trailing newline in the wait proves the editor keeps
            // exactly the first 150.
            head.Send("type editor " + mine);
            await head.WaitForScreen("editor editor: " + mine.Substring(0, 150) + "\n");
            head.Send("tap Tweet");
            var sent = await head.WaitFor("[twitter] tweet: ");
            // The sent tweet is the cut text alone: the typed text replaced the link, so only the
            // newline follows the 150 characters.
            Assert.Contains("[twitter] tweet: " + mine.Substring(0, 150) + "\n", sent);
            await Applied(server, Jane, BonusType.TwitterShare);
        }

        /// <summary>
        /// Each network runs on both platforms. iOS reaches the rewards screen through tabs 4 and
        /// 1, and Android through the My Account and Share Us rows.
        /// </summary>
        [Theory]
        [InlineData("iOS", "Facebook", "Like us now on facebook to earn")]
        [InlineData("iOS", "Twitter", "Follow us now on twitter to earn")]
        [InlineData("Android", "Facebook", "Like us now on facebook to earn")]
        [InlineData("Android", "Twitter", "Follow us now on twitter to earn")]
        public async Task Removing_the_stored_account_forgets_it_and_the_next_share_signs_in_again(string platform, string network, string row)
        {
            await using var server = await Head.StartServerAsync();
            await using var head = await SignIn(server, platform, Jane);
            // After a social sign-in, the head's credentials.txt holds an entry made of
            // "VELNENIX-", the network and the email.
            var credentials = Path.Combine(head.DataFolder, "credentials.txt");
            head.Send(platform == "iOS" ? "tab 4" : "tap My Account");
            await head.WaitForScreen("label: EARN REWARDS");
            head.Send("tap " + row);
            await head.WaitFor("[sign-in] " + network);
            await head.WaitForScreen("button: Cancel");
            // Cancelling the popup after sign-in keeps the account stored, which is why the Remove
            // button then appears.
            head.Send("tap Cancel");
            await head.WaitForScreen("button: Remove " + network + " Account");
            Assert.Contains("VELNENIX-" + network + Jane, File.ReadAllText(credentials));

            head.Send("tap Remove " + network + " Account");
            await head.WaitFor("[success] " + network + " account Removed From app");
            var screen = await head.WaitForScreen("label: EARN REWARDS");
            // Removal must clear both the button on screen and the stored entry in the file.
            Assert.DoesNotContain("Remove " + network, screen);
            Assert.DoesNotContain("VELNENIX-" + network, File.ReadAllText(credentials));

            head.Send(platform == "iOS" ? "tab 1" : "tap Share Us");
            await head.WaitForScreen("label: EARN REWARDS");
            head.Send("tap " + row);
            await head.WaitFor("[sign-in] " + network);
            // Sharing again has to sign in anew, and it writes the entry back before the popup's
            // Cancel button appears.
            Assert.Contains("VELNENIX-" + network + Jane, File.ReadAllText(credentials));
            await head.WaitForScreen("button: Cancel");
        }
    }
}
