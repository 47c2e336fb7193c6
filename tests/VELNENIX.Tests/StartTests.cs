// The start job: the app opens on the Landing page without a saved sign-in, and on the main UI
// (the side menu on Android, the five tabs on iOS) when an earlier run saved one.
using System.Threading.Tasks;
using Xunit;

namespace VELNENIX.Tests
{
    public class StartTests
    {
        [Fact]
        public async Task Without_a_saved_token_the_app_opens_on_the_Landing_page()
        {
            await using var server = await Head.StartServerAsync();
            // With no platform and no data folder given, the head starts with nothing saved, so no
            // sign-in token exists.
            await using var head = Head.Start(server);

            var screen = await head.WaitForScreen("page: NavigationPage > LandingPage");
            Assert.Contains("button: Sign In", screen);
            head.Send("tap Sign In");
            await head.WaitForScreen("page: NavigationPage > SignInPage");
        }

        [Theory]
        [InlineData("Android", "page: MasterDetail > NavigationPage > HomePage", "row: My Account")]
        [InlineData("iOS", "page: TabbedPage > NavigationPage > HomePage", "tab 4: My Account")]
        public async Task With_a_token_saved_by_an_earlier_run_the_app_opens_on_the_main_UI(string platform, string mainUi, string mainUiEntry)
        {
            await using var server = await Head.StartServerAsync();
            string data;
            // The first run is disposed at the end of this block, before the second run starts on
            // the same data folder that it kept.
            await using (var first = Head.Start(server, platform))
            {
                await first.WaitForScreen("LandingPage");
                first.Send("tap Sign In");
                await first.WaitForScreen("SignInPage");
                first.Send("type emailEntry jane.traveller@example.com");
                first.Send("type passwordEntry secret123");
                first.Send("tap Sign In");
                await first.WaitForScreen(mainUi);
                data = first.DataFolder;
            }

            // Reusing the first run's data folder is what gives this run the saved token.
            await using var again = Head.Start(server, platform, data);
            var screen = await again.WaitForScreen(mainUi);
            // The whole output is checked, not just the final screen, so the Landing page must
            // never have appeared.
            Assert.DoesNotContain("LandingPage", again.Output);
            // On Android the My Account entry sits in the side menu, which must be opened first.
            // On iOS it is one of the tabs already on screen.
            if (platform == "Android")
            {
                again.Send("menu");
                screen = await again.WaitForScreen("page: MasterDetail > MenuPage");
            }
            Assert.Contains(mainUiEntry, screen);
        }
    }
}
