// My Bags: the carousel of current orders, the
// position kept after an order action, an order's details, and an account without orders.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace VELNENIX.Tests
{
    /// <summary>What the order job tests share: start the head and sign in, and check lines in order.</summary>
    static class HeadSteps
    {
        public const string Jane = "jane.traveller@example.com";

        /// <summary>A fresh head on <paramref name="platform"/>, signed in, once a screen with <paramref name="ready"/> shows.</summary>
        public static Task<Head> SignIn(ElmeVikApi.Server server, string platform, string ready = "button: Pay Now",
                                       string email = Jane, string password = "secret123",
                                       IDictionary<string, string> settings = null) =>
            Head.StartSignedIn(server, platform, email, password, ready, settings);

        /// <summary>Sends each command in turn.</summary>
        public static void Send(this Head head, params string[] commands)
        {
            foreach (var command in commands)
                head.Send(command);
        }

        /// <summary>
        /// The screen on show once <paramref name="marker"/> and the "[loading done]" after it have been printed
        /// since the last Send; it must contain <paramref name="text"/>.
        /// </summary>
        public static async Task<string> ScreenAfter(this Head head, string marker, string text, int seconds = 30)
        {
            // Polls every 100 ms; the loop ends only by break, once both markers are seen, or by
            // throwing after the timeout.
            for (var clock = Stopwatch.StartNew(); ; await Task.Delay(100))
            {
                // Recent holds only what was printed since the last Send, so a marker from an
                // earlier step cannot satisfy this wait.
                var recent = head.Recent;
                var at = recent.IndexOf(marker, StringComparison.Ordinal);
                // The "[loading done]" search starts at the marker's position, so an end of
                // loading printed before the marker does not count; for example, "[loading done]"
                // followed by "[loading] Loading Tracking" keeps the loop waiting.
                if (at >= 0 && recent.IndexOf("[loading done]", at, StringComparison.Ordinal) >= 0)
                    break;
                if (clock.Elapsed.TotalSeconds > seconds)
                    throw new TimeoutException("No \"[loading done]\" after \"" + marker + "\":\n" + head.Output);
            }
            // The screen is read only after loading has ended, and CurrentScreen gets the same
            // seconds as its own limit, so the longest total wait is about twice the seconds
            // given.
            var screen = await head.CurrentScreen(seconds);
            Assert.Contains(text, screen);
            return screen;
        }

        /// <summary>Asserts that <paramref name="lines"/> are lines of <paramref name="screen"/>, in this order.</summary>
        public static void InOrder(string screen, params string[] lines)
        {
            // Splitting on '\n' and trimming '\r' makes screens with either line ending compare
            // the same way, line by line.
            var all = screen.Split('\n').Select(l => l.TrimEnd('\r')).ToList();
            int at = -1;
            foreach (var line in lines)
            {
                // The search starts just past the previous match, so the lines must appear in the
                // given order and a repeated expected line must appear again further down;
                // FindIndex gives -1 when a line is absent, which fails next > at.
                int next = all.FindIndex(at + 1, l => l == line);
                Assert.True(next > at, "\"" + line + "\" not found after line " + at + " in:\n" + screen);
                at = next;
            }
        }

        /// <summary>Reads the server's account under its lock.</summary>
        public static T Read<T>(ElmeVikApi.Server server, Func<ElmeVikApi.Account, T> read, string email = Jane)
        {
            // The store stays locked while the callback runs, so callbacks that change the
            // account, as several tests do, make their changes under the same lock.
            lock (server.Store)
                return read(server.Store.FindByEmail(email));
        }
    }

    public class MyBagsTests
    {
        [Fact]
        public async Task Current_orders_are_carousel_pages_and_the_position_swiped_to_is_kept_after_an_order_action()
        {
            await using var server = await Head.StartServerAsync();
            await using var head = await HeadSteps.SignIn(server, "Android");
            // On Android the carousel pages are listed as tab 0 to tab 2, and "(current)" marks
            // the page on show.
            var screen = await head.WaitForScreen("tab 0: EV-100101 (current)");
            HeadSteps.InOrder(screen, "tab 0: EV-100101 (current)", "tab 1: EV-100102", "tab 2: EV-100103");

            head.Send("tab 1");
            await head.WaitForScreen("button: Print Labels");
            // Pay Now belongs to the first order and Print Labels to the second, so each wait
            // confirms which page the swipe showed.
            head.Send("tab 0");                                // swiped back: the order is still shown
            await head.WaitForScreen("button: Pay Now");
            head.Send("tab 1");
            await head.WaitForScreen("button: Print Labels");
            // Visit Website is one of the second order's actions; coming back from its web page
            // reloads My Bags.
            head.Send("tap Visit Website");
            await head.WaitForScreen("web: https://www.elmevik.example/");
            head.Send("back");
            // My Bags is rebuilt (the action asked for it) and opens again on the order swiped to.
            await head.WaitFor("[loading] Loading Orders");
            // Waits for the tracking load that follows the orders load to finish, so the screen
            // read is the rebuilt one and not the one shown before back.
            screen = await head.ScreenAfter("[loading] Loading Tracking", "button: Print Labels");
            // After the rebuild the second order is still current, which shows that the swiped-to
            // position was kept.
            HeadSteps.InOrder(screen, "tab 0: EV-100101", "tab 1: EV-100102 (current)", "tab 2: EV-100103");
        }

        [Fact]
        public async Task Back_from_an_order_action_after_the_orders_ended_shows_No_Current_Orders()
        {
            await using var server = await Head.StartServerAsync();
            await using var head = await HeadSteps.SignIn(server, "Android");
            head.Send("tap Pay Now");
            await head.WaitForScreen("web: https://pay.elmevik.example/invoice/INV-100101");
            // Clears the account's current orders on the server while the web page is open, so the
            // reload on back finds none; the lambda returns 0 only because Read needs a result.
            HeadSteps.Read(server, a => { a.CurrentJourneys.Clear(); return 0; });    // delivered meanwhile
            head.Send("back");
            await head.WaitForScreen("label: No Current Orders");
            await head.CurrentScreen();
            // The empty state must be reached without any error line in the whole run.
            Assert.DoesNotContain("[error]", head.Output);
        }

        [Fact]
        public async Task An_order_shows_its_route_status_actions_tracking_order_info_bags_and_addresses()
        {
            await using var server = await Head.StartServerAsync();
            await using var head = await HeadSteps.SignIn(server, "iOS");
            var screen = await head.WaitForScreen("button: Pay Now");
            // On iOS the pages nest under a TabbedPage and the carousel tabs are numbered 0.0, 0.1
            // and so on; the lines below fix the order of the whole page, from the route to the
            // destination address.
            HeadSteps.InOrder(screen, "page: TabbedPage > NavigationPage > HomePage > HomeDetailPage", "tab 0.0: EV-100101 (current)",
                "label: LONDON", "label: NEW YORK", "label: IN TRANSIT", "label: Order No:", "label: EV-100101",
                "label: ACTIONS REQUIRED", "button: Pay Now", "button: Upload Documents",
                "label: OPTIONAL ACTIONS", "button: Photograph Bags", "button: Share Us",
                "label: TRACKING",
                "label: 28/05/25 12:10", "label: Order Confirmed",
                "label: 02/06/25", "label: Pick Up", "label: London",
                "label: 02/06/25 18:30", "label: In Transit", "label: London Heathrow",
                "label: 03/06/25 (estimated)", "label: Customs Event", "label: New York JFK",
                "label: 04/06/25 (estimated)", "label: Out For Delivery",
                "label: 04/06/25 (estimated)", "label: Delivered", "label: New York",
                "label: ORDER INFO", "label: Print Labels",
                "label: Number of Bags: 2",
                "label: COLLECTION", "label: 12 Acacia Avenue", "label: Flat 3", "label: NW1 7AA", "label: United Kingdom",
                "label: DESTINATION", "label: Harbour View Hotel", "label: 200 West Street", "label: 10013", "label: United States");
            // The first order shows no review button.
            Assert.DoesNotContain("button: Review This Order", screen);
        }

        [Fact]
        public async Task Without_orders_My_Bags_shows_No_Current_Orders_with_points_and_bonuses_and_history_shows_none()
        {
            await using var server = await Head.StartServerAsync();
            // The ready marker is No Current Orders, because this account has no order that could
            // show a Pay Now button.
            await using var head = await HeadSteps.SignIn(server, "iOS", "label: No Current Orders", "sam.newman@example.com", "password1");
            var screen = await head.WaitForScreen("link: Share us now on facebook to earn");
            // With no orders the carousel has one page with an empty title, so its line reads "tab
            // 0.0:" followed by two spaces before "(current)".
            HeadSteps.InOrder(screen, "tab 0.0:  (current)", "label: No Current Orders", "label: 25", "label: MY REWARDS",
                "label: EARN REWARDS", "link: Share us now on facebook to earn", "link: 50",
                "link: Like us now on facebook to earn", "link: Share us now on twitter to earn");
            Assert.DoesNotContain("Follow us now on twitter", screen);    // applied already

            // On iOS, tab 4 opens the page that holds the Order History button.
            head.Send("tab 4");
            await head.WaitForScreen("button: Order History");
            head.Send("tap Order History");
            await head.WaitForScreen("label: No previous orders to display");
        }
    }
}
