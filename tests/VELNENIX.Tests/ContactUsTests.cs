// Contact Us: the contact numbers of the current orders, each once, or the GB number with
// no orders; tapping a number dials it (tel:); Email us opens mailto:.
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace VELNENIX.Tests
{
    public class ContactUsTests
    {
        [Fact]
        public async Task Contact_Us_lists_each_number_of_the_current_orders_once_and_tapping_one_dials_it()
        {
            await using var server = await Head.StartServerAsync();
            await using var head = await Head.StartSignedIn(server, "iOS", "jane.traveller@example.com", "secret123");
            string[] numbers;
            // The expected numbers come from the account's current orders, read under the store's
            // lock; Distinct keeps each number once, in the order it is first seen.
            lock (server.Store)
                numbers = server.Store.FindByEmail("jane.traveller@example.com").CurrentJourneys
                    .SelectMany(j => j.ContactNumbers).Select(n => n.PhoneNumber).Distinct().ToArray();

            // On iOS, tab 3 selects Contact Us.
            head.Send("tab 3");
            var screen = await head.WaitForScreen("button: Email us");
            Assert.Contains("label: Please find below the relevant contact numbers for all of your current orders", screen);
            // Every line beginning "link: " is a phone number on this page, so the captured list
            // must equal the expected numbers exactly and in order.
            Assert.Equal(numbers, Regex.Matches(screen, "(?m)^link: (.*)$").Select(m => m.Groups[1].Value));
            // The charge note must sit on the line directly after its number.
            Assert.Contains("link: 201-555-0123\nlabel: Calls are charged at US local rate", screen);

            // Tapping a number must hand a tel: URI with that same number to the system.
            head.Send("tap 201-555-0123");
            await head.WaitFor("[open] tel:201-555-0123");
        }

        [Fact]
        public async Task Without_orders_Contact_Us_shows_the_GB_number_and_Email_us_opens_mail()
        {
            await using var server = await Head.StartServerAsync();
            await using var head = await Head.StartSignedIn(server, "Android", "sam.newman@example.com", "password1");

            // On Android, Contact Us is reached through the side menu rather than through a tab.
            head.Send("menu");
            head.Send("tap Contact Us");
            var screen = await head.WaitForScreen("button: Email us");
            // With no current orders, the page falls back to the single GB number with its UK
            // charge note.
            Assert.Contains("label: You have no current orders. Please find below our GB number\nlabel: GB\nlink: +44 1 632 960 000\nlabel: Calls are charged at UK local rate", screen);

            head.Send("tap Email us");
            await head.WaitFor("[open] mailto:help@elmevik.com");
        }
    }
}
