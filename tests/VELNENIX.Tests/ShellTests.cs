// The main shell's jobs: the Android side menu (and the pages it opens), the iOS tabs with
// Send a Bag, the Options page behind the cog, log out and resume, each run
// through the head's text screen against the server stand-in.
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace VELNENIX.Tests
{
    public class ShellTests
    {
        /// <summary>
        /// This is the account with no orders used in RewardsTests.
        /// </summary>
        const string Sam = "sam.newman@example.com", SamPassword = "password1";

        [Fact]
        public async Task The_Android_side_menu_opens_each_section_and_the_site_pages()
        {
            await using var server = await Head.StartServerAsync();
            await using var head = await Head.StartSignedIn(server, "Android", Sam, SamPassword);

            // Each side-menu entry opens its page under MasterDetail; the loop ends on My Bags, so
            // the later taps start from HomePage.
            foreach (var (entry, page) in new[] { ("Share Us", "ShareUsPage"), ("Contact Us", "ContactUsPage"),
                                                  ("My Account", "MyAccountPage"), ("Order History", "OrderHistoryPage"), ("My Bags", "HomePage") })
            {
                head.Send("tap " + entry);
                await head.WaitForScreen("page: MasterDetail > NavigationPage > " + page);
            }

            // The brand entry asks before leaving, and only after "yes" opens the quote page
            // outside the app.
            head.Send("tap ElmeVik");
            await head.WaitFor("[alert] Leave App | Are you sure you want to exit the app and open a new browser window? | Yes / No");
            head.Send("yes");
            await head.WaitFor("[open] https://www.luggage-shipping.example/quote");
            // Visit Website opens the site straight away, with no question first.
            head.Send("tap Visit Website");
            await head.WaitFor("[open] https://www.luggage-shipping.example/");
            // Help and About are shown inside the app as web views rather than opened outside.
            head.Send("tap Help");
            await head.WaitForScreen("web: http://luggage-service.example/help");
            head.Send("tap About");
            await head.WaitForScreen("web: http://luggage-service.example/about");
        }

        [Fact]
        public async Task The_iOS_tabs_open_each_section_and_Send_a_Bag_opens_the_quote_then_returns_to_My_Bags()
        {
            await using var server = await Head.StartServerAsync();
            await using var head = await Head.StartSignedIn(server, "iOS", Sam, SamPassword);

            // Tabs 1, 3 and 4 open sections; tab 0 is My Bags and tab 2 is Send a Bag, tested
            // below.
            foreach (var (tab, page) in new[] { (1, "ShareUsPage"), (3, "ContactUsPage"), (4, "MyAccountPage") })
            {
                head.Send("tab " + tab);
                await head.WaitForScreen("page: TabbedPage > NavigationPage > " + page);
            }

            // The Send a Bag tab opens no page: it asks, opens the quote outside the app, and the
            // selection goes back to My Bags on tab 0.
            head.Send("tab 2");
            await head.WaitFor("[alert] Leave App | Are you sure you want to exit the app and open a new browser window? | Yes / No");
            head.Send("yes");
            await head.WaitFor("[open] https://www.luggageshipper.example/quote");
            var screen = await head.WaitForScreen("page: TabbedPage > NavigationPage > HomePage");
            Assert.Contains("tab 0: My Bags (current)", screen);
        }

        [Fact]
        public async Task The_Options_page_behind_the_cog_shows_the_version_and_opens_the_site_help_and_about()
        {
            await using var server = await Head.StartServerAsync();
            await using var head = await Head.StartSignedIn(server, "iOS", Sam, SamPassword);
            // The cog toolbar item appears on the page of tab 1.
            head.Send("tab 1");
            await head.WaitForScreen("toolbar: cog.png");
            head.Send("tap cog.png");
            var screen = await head.WaitForScreen("=== Options ===");
            Assert.Contains("button: Visit Website\nbutton: Help\nbutton: About\nbutton: Log Out\n", screen);
            // The version comes from the App assembly, so this check follows the build number.
            Assert.Contains("label: Version: " + typeof(App).Assembly.GetName().Version + " | ElmeVik: 01632 960 000", screen);

            head.Send("tap Visit Website");
            await head.WaitFor("[open] https://www.elmevik.com/");
            head.Send("tap Help");
            await head.WaitForScreen("web: http://luggage-service.example/help");
            // Back from Help returns to the Options page before About is tried.
            head.Send("back");
            await head.WaitForScreen("=== Options ===");
            head.Send("tap About");
            await head.WaitForScreen("web: http://luggage-service.example/about");
        }

        [Theory]
        [InlineData("Android")]
        [InlineData("iOS")]
        public async Task Log_out_asks_first_then_ends_the_token_and_the_next_start_shows_the_Landing_page(string platform)
        {
            await using var server = await Head.StartServerAsync();
            // The data folder is kept after the head is disposed, so a new head can start on the
            // same saved data.
            string data;
            await using (var head = await Head.StartSignedIn(server, platform, Sam, SamPassword))
            {
                // Android: the side menu's Log Out; iOS: the Options page behind a tab's cog.
                if (platform == "iOS")
                {
                    head.Send("tab 1");
                    await head.WaitForScreen("toolbar: cog.png");
                    head.Send("tap cog.png");
                    await head.WaitForScreen("=== Options ===");
                }
                head.Send("tap Log Out");
                await head.WaitFor("[alert] Log Out | Are you sure you want to Log Out? You will not receive any order tracking notifications. | Yes / No");
                // "No" leaves the user signed in; on Android the test waits for HomePage again
                // before the second tap.
                head.Send("no");
                if (platform == "Android")
                    await head.WaitForScreen("page: MasterDetail > NavigationPage > HomePage");
                head.Send("tap Log Out");
                await head.WaitFor("[alert] Log Out");
                // Before confirming, the server still holds exactly one token for this account.
                lock (server.Store)
                    Assert.Single(server.Store.Tokens.Values, a => a.Email == Sam);

                head.Send("yes");
                await head.WaitForScreen("page: NavigationPage > LandingPage");
                // After "yes" the server holds no token for the account, and the Landing page is
                // shown.
                lock (server.Store)
                    Assert.DoesNotContain(server.Store.Tokens.Values, a => a.Email == Sam);
                data = head.DataFolder;
            }

            // Start, unlike StartSignedIn, only launches on the kept data; reaching the Landing
            // page shows that no saved sign-in survived the log-out.
            await using var again = Head.Start(server, platform, data);
            await again.WaitForScreen("page: NavigationPage > LandingPage");
        }

        [Fact]
        public async Task Resuming_on_an_order_s_detail_page_rebuilds_the_main_UI()
        {
            await using var server = await Head.StartServerAsync();
            // This account has orders, so the first screen is an order's detail page.
            await using var head = await Head.StartSignedIn(server, "Android", "jane.traveller@example.com", "secret123");
            await head.WaitForScreen("HomePage > HomeDetailPage");

            // Resume rebuilds the main UI and reloads the orders.
            head.Send("resume");
            await head.WaitFor("[loading] Loading Orders");
            // A new HomePage starts on its blank placeholder page, then fills with the orders again.
            await head.WaitForScreen("page: MasterDetail > NavigationPage > HomePage > ContentPage");
            await head.WaitForScreen("page: MasterDetail > NavigationPage > HomePage > HomeDetailPage");
        }
    }
}
