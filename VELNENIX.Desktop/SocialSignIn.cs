// Stands in for the phone platforms' credential store (Xamarin.Auth's AccountStore behind IAccount) and
// their Facebook and Twitter sign-in renderers, which ran inside LoginPage and TwitterLoginPage. No
// Facebook or Twitter here: when one of those pages appears, the sign-in succeeds as the user signing in
// would have it: as the page is pushed the account is "processing", then the credentials are stored,
// App.Instance gets the account with new tokens, and on iOS the page closes itself (on Android the app's
// code pops it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace VELNENIX.Desktop
{
    /// <summary>The credential store: the names of the stored credentials, one a line in a file in the data folder.</summary>
    public class CredentialStore : IAccount
    {
        static string FilePath => Path.Combine(Headless.DataFolder.Path, "credentials.txt");

        static List<string> Names() => File.Exists(FilePath) ? File.ReadAllLines(FilePath).Where(n => n.Length > 0).ToList() : new List<string>();

        public bool FindCredentials(string appName) => Names().Contains(appName);

        public void DeleteCredentials(string appName) => File.WriteAllLines(FilePath, Names().Where(n => n != appName));

        public void SaveCredentials(string appName)
        {
            if (!FindCredentials(appName))
                File.AppendAllLines(FilePath, new[] { appName });
        }
    }

    public static class SocialSignIn
    {
        static readonly ConditionalWeakTable<Page, object> Done = new ConditionalWeakTable<Page, object>();

        public static void Watch(App app)
        {
            // As the sign-in page is pushed, the account is "processing" (as the renderers set it), so the
            // app's wait holds until the sign-in below ends, even when an earlier account is still in memory.
            app.DescendantAdded += (sender, e) =>
            {
                if (e.Element is LoginPage)
                    app.SaveFacebookAccount(new FacebookAccount { Status = "processing" });
                else if (e.Element is TwitterLoginPage)
                    app.SaveTwitterAccount(new TwitterAccount { Status = "processing" });
            };
            app.PageAppearing += (sender, page) =>
            {
                if ((page is LoginPage || page is TwitterLoginPage) && !Done.TryGetValue(page, out _))
                {
                    Done.Add(page, null);
                    Device.BeginInvokeOnMainThread(() => Complete(page));
                }
            };
        }

        static async void Complete(Page page)
        {
            var facebook = page is LoginPage;
            ((CredentialStore)DependencyService.Get<IAccount>()).SaveCredentials((facebook ? "VELNENIX-Facebook" : "VELNENIX-Twitter") + Settings.UserEmail);
            if (Device.RuntimePlatform == Device.iOS)
                await page.Navigation.PopAsync();
            if (facebook)
                App.Instance.SaveFacebookAccount(new FacebookAccount { Status = "success", AccessToken = NewToken() });
            else
                App.Instance.SaveTwitterAccount(new TwitterAccount
                {
                    Status = "success",
                    ConsumerKey = Settings.TwitterConsumerKey,
                    ConsumerSecret = Settings.TwitterConsumerSecret,
                    OAuthToken = NewToken(),
                    OAuthTokenSecret = NewToken()
                });
            Headless.Output.Line("[sign-in] " + (facebook ? "Facebook" : "Twitter"));
        }

        static string NewToken() => Guid.NewGuid().ToString("N");
    }
}
