// Opening the app from a tapped notification: at a start (VELNENIX_NOTIFICATION) the App
// constructor's FetchMainUI takes it, while the app runs (`notify`) App.ChangeMainUI does; signed out it
// changes nothing.
using System.Collections.Generic;
using System.Threading.Tasks;
using Xunit;

namespace VELNENIX.Tests
{
    public class NotificationTests
    {
        static Dictionary<string, string> Notification(string text) => new Dictionary<string, string> { ["VELNENIX_NOTIFICATION"] = text };

        [Fact]
        public async Task A_tapped_notification_opens_Share_Us_or_the_site_at_a_start_and_while_running()
        {
            const string site = "https://x.example/quote/7";
            await using var server = await Head.StartServerAsync();
            string data;
            await using (var first = await Head.StartSignedIn(server, "iOS", "jane.traveller@example.com", "secret123",
                                                              settings: Notification("ViewSite " + site)))
            {
                Assert.DoesNotContain("[open]", first.Output);     // signed out at the start: the app came up as it was
                first.Send("notify ShareUs");
                await first.WaitForScreen("tab 1: Share Us (current)");
                data = first.DataFolder;
            }

            await using (var again = Head.Start(server, "iOS", data, Notification("ShareUs")))
            {
                await again.WaitForScreen("tab 1: Share Us (current)");
                again.Send("notify ViewSite " + site);
                await again.WaitFor("[open] " + site);
                await again.WaitForScreen("tab 0: My Bags (current)");
            }

            // The same sign-in on Android, whose main page has no tabs.
            await using var android = Head.Start(server, "Android", data, Notification("ShareUs"));
            var screen = await android.WaitForScreen("label: 0\nlabel: MY REWARDS\nlabel: You haven't earned any points yet\nlabel: EARN REWARDS");
            Assert.Contains("page: MasterDetail > NavigationPage > ShareUsPage", screen);
            android.Send("notify ViewSite " + site);
            await android.WaitForScreen("page: MasterDetail > NavigationPage > HomePage");
            android.Send("notify ShareUs");
            await android.WaitForScreen("page: MasterDetail > NavigationPage > ShareUsPage");
            Assert.DoesNotContain("[open]", android.Output);
            Assert.DoesNotContain("[unhandled]", android.Output);
        }
    }
}
