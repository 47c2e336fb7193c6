// The account jobs: My Account and Edit Details, change password, each run
// through the head's text screen against the server stand-in.
using System.Threading.Tasks;
using Xunit;

namespace VELNENIX.Tests
{
    public class AccountTests
    {
        [Fact]
        public async Task My_Account_shows_the_server_s_details_and_Edit_Details_saves_new_ones()
        {
            await using var server = await Head.StartServerAsync();
            await using var head = await Head.StartSignedIn(server, "iOS", "sam.newman@example.com", "password1");
            // On iOS, My Account is reached as the fifth tab of the outermost tabbed page, as the
            // page path checked below shows. The Android test taps the menu entry instead.
            head.Send("tab 4");
            var screen = await head.WaitForScreen("label: Sam Newman");
            Assert.Contains("label: e: sam.newman@example.com", screen);

            head.Send("tap Edit Details");
            await head.WaitForScreen("entry Full Name: Sam Newman");
            // The name and the typed value are split by the longest matching entry name, so here
            // the text is "Sa". That value is expected to fail the name check, so the test waits
            // for an error line rather than a screen.
            head.Send("type Full Name Sa");
            head.Send("tap Save Details");
            await head.WaitFor("[error] Invalid Full Name");

            head.Send("type Full Name Samuel Newman");
            head.Send("type Email sam.n@example.com");
            head.Send("tap Save Details");
            await head.WaitFor("[success] User Details Updated");
            screen = await head.WaitForScreen("label: Samuel Newman");
            Assert.Contains("page: TabbedPage > NavigationPage > MyAccountPage", screen);
            Assert.Contains("label: e: sam.n@example.com", screen);
            // The test reads the store while holding a lock on it, so no other code that locks the
            // store runs during the read.
            lock (server.Store)
                Assert.Equal("Samuel Newman", server.Store.FindByEmail("sam.n@example.com").FullName);
        }

        [Fact]
        public async Task Change_password_sets_the_new_password_and_keeps_the_name_and_email()
        {
            await using var server = await Head.StartServerAsync();
            await using var head = await Head.StartSignedIn(server, "Android", "sam.newman@example.com", "password1");
            head.Send("tap My Account");
            await head.WaitForScreen("label: Sam Newman");
            head.Send("tap Edit Details");
            await head.WaitForScreen("EditDetailsPage");
            head.Send("tap Change Password");
            await head.WaitForScreen("ChangePasswordPage");
            // Here the entry names are "New Password" and "Confirm Password", and the text after
            // each name is what gets typed.
            head.Send("type New Password newpass99");
            head.Send("type Confirm Password newpass99");
            head.Send("tap Save Password");
            await head.WaitFor("[success] Password Updated");
            // Saving the password is expected to return to Edit Details, still inside the menu
            // page's navigation.
            await head.WaitForScreen("page: MasterDetail > NavigationPage > EditDetailsPage");

            // My Account opened afresh shows the account the app keeps after the change.
            head.Send("tap My Bags");
            await head.WaitForScreen("page: MasterDetail > NavigationPage > HomePage");
            head.Send("tap My Account");
            var screen = await head.WaitForScreen("label: Sam Newman");
            Assert.Contains("label: e: sam.newman@example.com", screen);
            lock (server.Store)
            {
                var account = server.Store.FindByEmail("sam.newman@example.com");
                // Name and password are compared in one tuple, which checks that the name is
                // unchanged and the new password was stored.
                Assert.Equal(("Sam Newman", "newpass99"), (account.FullName, account.Password));
            }
        }
    }
}
