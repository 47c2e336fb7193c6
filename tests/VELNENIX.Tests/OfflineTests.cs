// Without a network: each job that shows a loading dialog hides it again and says there is no
// connection, and Order History shows its empty notice, in a head started offline with a saved sign-in.
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace VELNENIX.Tests
{
    public class OfflineTests
    {
        /// <summary>
        /// Sends <paramref name="command"/> and checks that its "No Internet Connection" comes with each loading
        /// dialog hidden; returns the screen then, and what was printed.
        /// </summary>
        static async Task<(string screen, string printed)> Offline(Head head, string command, string loading)
        {
            int from = head.Output.Length;
            if (command != null)
                head.Send(command);
            await head.WaitFor("[error] No Internet Connection");
            var screen = await head.CurrentScreen();
            var printed = head.Output.Substring(from);
            Assert.Contains(loading, printed);
            Assert.Equal(Regex.Matches(printed, @"\[loading\] ").Count, Regex.Matches(printed, @"\[loading done\]").Count);
            Assert.DoesNotContain("[unhandled]", printed);
            return (screen, printed);
        }

        [Fact]
        public async Task Offline_each_job_hides_its_loading_dialog_and_says_there_is_no_connection()
        {
            await using var server = await Head.StartServerAsync();
            string data;
            await using (var online = await Head.StartSignedIn(server, "Android", "jane.traveller@example.com", "secret123"))
                data = online.DataFolder;

            await using var head = Head.Start(server, "Android", data, offline: true);
            var printed = (await Offline(head, null, "[loading] Loading Orders")).printed;   // the start: orders, then bonuses
            Assert.Contains("[loading] Getting Available Bonuses", printed);
            await Offline(head, "tap Contact Us", "[loading] Loading Orders");
            var screen = (await Offline(head, "tap Order History", "")).screen;
            Assert.Contains("label: No previous orders to display", screen);
            head.Send("tap Log Out");
            await head.WaitFor("[alert] Log Out");
            await Offline(head, "yes", "[loading] Logging Out");
        }
    }
}
