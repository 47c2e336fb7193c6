// Onboarding jobs: sign in, register, forgotten password, each run
// through the head's text screen against the server stand-in.
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace VELNENIX.Tests
{
    public class OnboardingTests
    {
        [Fact]
        public async Task Sign_in_refuses_a_blank_email_and_a_wrong_password_then_opens_the_account_s_orders()
        {
            await using var server = await Head.StartServerAsync();
            // Starts the app signed out, so it opens on the landing page.
            await using var head = Head.Start(server);
            await head.WaitForScreen("LandingPage");
            head.Send("tap Sign In");
            await head.WaitForScreen("page: NavigationPage > SignInPage");

            // With both fields still empty, the first error reported is about the email.
            head.Send("tap Sign In");
            await head.WaitFor("[error] Blank Email");
            head.Send("type emailEntry jane.traveller@example.com");
            head.Send("type passwordEntry wrong-one");
            head.Send("tap Sign In");
            // A wrong password keeps the app on the sign-in page; only the correct one then
            // reaches the orders.
            await head.WaitFor("[error] Invalid Credentials");

            head.Send("type passwordEntry secret123");
            head.Send("tap Sign In");
            // Once sign-in succeeds, the carousel shows the account's three current orders.
            var screen = await head.WaitForScreen("tab 0: EV-100101");
            Assert.Contains("tab 2: EV-100103", screen);

            // Settings.UserEmail names the stored social credentials: a Facebook sign-in keeps them under the email.
            head.Send("tap Share Us");
            await head.WaitForScreen("imgFacebookLike");
            head.Send("tap imgFacebookLike");
            await head.WaitFor("[sign-in] Facebook");
            // The credentials file in the head's data folder must hold a line that joins the
            // prefix, "Facebook" and the signed-in email with no separator.
            Assert.Contains("VELNENIX-Facebookjane.traveller@example.com", File.ReadAllLines(Path.Combine(head.DataFolder, "credentials.txt")));
        }

        [Fact]
        public async Task Register_lists_the_reasons_by_priority_refuses_bad_input_and_creates_the_account()
        {
            await using var server = await Head.StartServerAsync();
            await using var head = Head.Start(server);
            await head.WaitForScreen("LandingPage");
            head.Send("tap Register");
            var screen = await head.WaitForScreen("page: NavigationPage > SignUpPage");
            // The picker offers the reasons in this fixed order, which is not alphabetical.
            Assert.Contains("[Holiday luggage | Moving abroad | Sports equipment | Student travel | Business travel | Other]", screen);

            head.Send("type Full Name Ann Newbie");
            // This email already belongs to an account, which is why the second attempt to
            // register fails.
            head.Send("type Email jane.traveller@example.com");
            // The password contains &, +, = and a space, all of which form encoding must escape,
            // so the stored value shows that the password arrived unchanged.
            head.Send("type Password p&ss 12+34=5");
            head.Send("type Confirm Password p&ss 12+34");
            head.Send("pick reasonForUsingUsPicker Moving abroad");
            head.Send("tap chkSubscribe");
            head.Send("tap Register");
            // The confirmation lacks the trailing "=5", so the match check refuses the form.
            await head.WaitFor("[error] Passwords don't match");

            head.Send("type Confirm Password p&ss 12+34=5");      // sent form-encoded, as typed
            head.Send("tap Register");
            // With the passwords matching, registering an email that is already taken is reported
            // as a general error.
            await head.WaitFor("[error] Error Occurred");

            head.Send("type Email ann.newbie@example.com");
            head.Send("tap Register");
            // A new email lets registration succeed, and the app lands on its home page.
            await head.WaitForScreen("page: MasterDetail > NavigationPage > HomePage");
            lock (server.Store)
            {
                var account = server.Store.FindByEmail("ann.newbie@example.com");
                // "Moving abroad", second in the picker list, is stored as 3, so the stored reason
                // is not its list position; tapping chkSubscribe set the newsletter flag.
                Assert.Equal(("Ann Newbie", "p&ss 12+34=5", 3, true), (account.FullName, account.Password, account.ReasonForUsingUs, account.SubscribeToNewsletter));
                // The app signed in with the new account after registering: the server issued it a second token.
                Assert.Equal(2, server.Store.Tokens.Values.Count(a => a == account));
            }
        }

        [Fact]
        public async Task Forgotten_password_shows_the_server_s_message_under_the_form()
        {
            await using var server = await Head.StartServerAsync();
            await using var head = Head.Start(server, "iOS");
            await head.WaitForScreen("LandingPage");
            head.Send("tap Sign In");
            await head.WaitForScreen("SignInPage");
            head.Send("tap Forgotten Password");
            await head.WaitForScreen("page: NavigationPage > ForgottenPassword");
            head.Send("type Email jane.traveller@example.com");
            head.Send("tap Request Password Reset");
            await head.WaitFor("[success] Password Reset Email Sent");
            // The label under the form is the server's message, and it names the email that was
            // typed.
            await head.WaitForScreen("label: If jane.traveller@example.com belongs to an account, a password reset email has been sent to it.");
        }
    }
}
