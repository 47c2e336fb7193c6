// The rules the sign-in, register and account jobs rest on, through the app's own classes in this
// process: the register, sign-in and change-password checks (the message each shows), the flags of
// AccountService.UpdateAccount, and the saved token's expiry.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using ElmeVik.ApiService;
using Xunit;

namespace VELNENIX.Tests
{
    /// <summary>
    /// The tests here swap the service inside AccountService.Instance and write Settings, so they
    /// share InProcess's collection and never run in parallel with the others in it.
    /// </summary>
    [Collection(InProcess.Collection)]
    public class SignInAndAccountRuleTests
    {
        public SignInAndAccountRuleTests() => InProcess.Init();

        /// <summary>Records UpdateAccount's arguments and answers Successful.</summary>
        sealed class WebAccount : IWebAccount
        {
            /// <summary>
            /// Each call's six arguments are kept in call order, so tests can check which update
            /// flags were set.
            /// </summary>
            public readonly List<(bool, string, bool, string, bool, string)> Updates = new List<(bool, string, bool, string, bool, string)>();
            public Task<UpdateAccountResponse> UpdateAccount(bool updateEmail, string email, bool updateFullName, string fullname, bool updatePassword, string newPassword)
            {
                Updates.Add((updateEmail, email, updateFullName, fullname, updatePassword, newPassword));
                return Task.FromResult(new UpdateAccountResponse { Successful = true });
            }
            /// <summary>
            /// Every other member throws, so any call the test does not expect fails it.
            /// </summary>
            public Task<string> AuthenticateAccount(string email, string password, int mobileOS) => throw new NotSupportedException();
            public Task<bool> LogOut() => throw new NotSupportedException();
            public Task<string> RegisterUser(RegisterRequest request) => throw new NotSupportedException();
            public Task<ICollection<ReasonForUsingUs>> ReasonsForUsingUs() => throw new NotSupportedException();
            public Task<FogottenPasswordResponse> ForgottenPassword(string email) => throw new NotSupportedException();
            public Task<GetRewardsResponse> GetRewards() => throw new NotSupportedException();
            public Task<bool> ApplyBonus(BonusType bonusType) => throw new NotSupportedException();
            public Task<Account> GetAccount() => throw new NotSupportedException();
            public Task<bool> TwitterFollow() => throw new NotSupportedException();
            public Task<bool> TwitterShare(string tweetText) => throw new NotSupportedException();
            public Task<bool> FacebookPost(string token, string additionalText, string affiliateLink) => throw new NotSupportedException();
            public Task<bool> ShareReview(string token, string reviewText) => throw new NotSupportedException();
            public Task<AppData> GetKeys() => throw new NotSupportedException();
        }

        /// <summary>
        /// This is the non-public field holding the IWebAccount that AccountService calls; setting
        /// it by reflection routes those calls into WebAccount.
        /// </summary>
        static readonly FieldInfo ServiceField = typeof(AccountService).GetField("service", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>
        /// A new Account is built on every call, so a change to one copy never affects another.
        /// </summary>
        static Account Sam() => new Account { FullName = "Sam Newman", Email = "sam@example.com", Password = "password1" };

        [Fact]
        public async Task Register_checks_show_the_first_failing_message()
        {
            // Passwords of 63 and 64 characters probe the upper length bound: 64 fails, and 63
            // gets past it to the match check.
            string long63 = new string('p', 63), long64 = new string('p', 64);
            var cases = new (string name, string email, string password, string confirm, int reason, string message)[]
            {
                (null, "ann@example.com", "secret", "secret", 1, "Blank Full Name"),
                ("Ann Lee", "", "secret", "secret", 1, "Blank Email"),
                ("Ann Lee", "ann@example.com", null, null, 1, "Blank Password"),
                ("Ann Lee", "ann@example", "secret", "secret", 1, "Invalid Email"),
                ("Ann Lee", "a@b.c", "secret", "secret", 1, "Invalid Email"),
                ("Ann Lee", "a@b.co", "four", "four", 1, "Invalid Password"),
                ("Ann Lee", "a@b.co", long64, long64, 1, "Invalid Password"),
                ("Ann Lee", "a@b.co", "fives", "other", 1, "Passwords don't match"),
                ("Ann Lee", "a@b.co", long63, long63 + "x", 1, "Passwords don't match"),
                ("Ann Lee", "a@b.co", "secret", "secret", 0, "Blank Reason for Using Us"),
            };
            foreach (var c in cases)
            {
                var model = new RegisterViewModel { FullName = c.name, Email = c.email, Password = c.password, ConfirmPassword = c.confirm, ReasonForUsingUsID = c.reason };
                bool registered = true;
                // Exactly one error is shown, with no loading message; registered starts true, so
                // the false that follows proves what the command returned.
                Assert.Equal(new[] { "[error] " + c.message }, await InProcess.Shown(async () => registered = await model.ExecuteRegisterUserCommand()));
                Assert.False(registered);
            }
        }

        [Fact]
        public async Task Sign_in_checks_show_the_first_failing_message()
        {
            // These are the sign-in cases: a blank email, an email with no @ part, and a blank
            // password after a valid email.
            foreach (var (email, password, message) in new[] { ("", "secret123", "Blank Email"), ("jane.traveller", "secret123", "Invalid Email"),
                                                               ("jane.traveller@example.com", "", "Blank Password") })
            {
                var model = new SignInViewModel { Email = email, Password = password };
                Assert.Equal(new[] { "[error] " + message }, await InProcess.Shown(model.ExecuteSignInUserCommand));
            }
        }

        [Fact]
        public async Task Change_password_checks_the_new_password_then_sends_only_it_with_the_current_name_and_email()
        {
            string long63 = new string('p', 63), long64 = new string('p', 64);
            // The new-password cases follow the same length and match rules as registering.
            foreach (var (password, confirm, message) in new[] { ("", "", "Blank Password"), ("four", "four", "Invalid Password"),
                                                                 (long64, long64, "Invalid Password"), ("fives", "other", "Passwords don't match"),
                                                                 (long63, long63 + "x", "Passwords don't match") })
            {
                var model = new ChangePasswordViewModel { NewPassword = password, ConfirmPassword = confirm };
                // Each failing case shows only its error, with no loading message.
                Assert.Equal(new[] { "[error] " + message }, await InProcess.Shown(model.ExecutableSavePasswordUserCommand));
            }

            var accounts = AccountService.Instance;
            // The singleton's own service and account are saved here and restored in finally,
            // since other tests in this process use them.
            var (service, account) = (ServiceField.GetValue(accounts), accounts.Account);
            var web = new WebAccount();
            try
            {
                // While swapped, password changes reach WebAccount instead of the server.
                ServiceField.SetValue(accounts, web);
                accounts.Account = Sam();
                var model = new ChangePasswordViewModel { NewPassword = "fives", ConfirmPassword = "fives" };
                Assert.Equal(new[] { "[loading] Updating User Details", "[loading done]", "[success] Password Updated" },
                             await InProcess.Shown(model.ExecutableSavePasswordUserCommand));
                // Only the password flag is true, but the current email and full name are still
                // passed through.
                Assert.Equal((false, "sam@example.com", false, "Sam Newman", true, "fives"), Assert.Single(web.Updates));
                // The account's name and email are unchanged after the password update.
                Assert.Equal(("Sam Newman", "sam@example.com"), (accounts.Account.FullName, accounts.Account.Email));
            }
            finally
            {
                ServiceField.SetValue(accounts, service);
                accounts.Account = account;
            }
        }

        [Fact]
        public async Task UpdateAccount_sends_only_the_changed_fields_and_makes_no_call_when_nothing_changed()
        {
            var web = new WebAccount();
            // This test uses a new AccountService instead of Instance, so nothing has to be
            // restored afterwards.
            var accounts = new AccountService();
            ServiceField.SetValue(accounts, web);
            accounts.Account = Sam();

            // With an unchanged account no call is made, yet the response still reports success.
            var response = await accounts.UpdateAccount(Sam(), false);
            Assert.True(response.Successful);
            Assert.Empty(web.Updates);

            var renamed = Sam(); renamed.FullName = "Samuel Newman";
            await accounts.UpdateAccount(renamed, false);
            // Only the name flag is set, and the unchanged password is passed with its flag false.
            Assert.Equal((false, "sam@example.com", true, "Samuel Newman", false, "password1"), web.Updates[0]);
            // After an update the service holds the passed object itself as its Account.
            Assert.Same(renamed, accounts.Account);

            var moved = new Account { FullName = "Samuel Newman", Email = "sam.n@example.com", Password = "password1" };
            // The comparison is against the renamed account now held, so only the email is
            // flagged; the name already matches.
            await accounts.UpdateAccount(moved, false);
            Assert.Equal((true, "sam.n@example.com", false, "Samuel Newman", false, "password1"), web.Updates[1]);
            Assert.Equal(2, web.Updates.Count);
        }

        [Fact]
        public void A_saved_token_is_used_only_until_its_expiry()
        {
            // Settings keep the token outside this test, so finally clears them for the tests that
            // follow.
            try
            {
                Settings.AuthenticationToken = "saved-token";
                // A token that expired a minute ago does not make the service ready to sign in.
                Settings.TokenExpiration = DateTime.Now.AddMinutes(-1);
                Assert.False(new AccountService().ReadyToSignIn);

                Settings.TokenExpiration = DateTime.Now.AddDays(1);
                // A new service is built again after the expiry changes, and its readiness and
                // token are read from it.
                var accounts = new AccountService();
                Assert.True(accounts.ReadyToSignIn);
                Assert.Equal("saved-token", accounts.AuthenticationToken);
            }
            finally
            {
                // The token is reset to empty and the expiry to DateTime.MinValue.
                Settings.AuthenticationToken = string.Empty;
                Settings.TokenExpiration = DateTime.MinValue;
            }
        }
    }
}
