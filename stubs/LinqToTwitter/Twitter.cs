// Stands in for LinqToTwitter 4.x (namespace LinqToTwitter), which no registry serves. Twitter is a
// sign-in and social service that cannot be reached here, so this is a plain stand-in: each tweet and
// follow is printed on the text screen ("[twitter] tweet: <text>", "[twitter] follow: <userId>"), and a
// request is refused, as the service would, when the credential store lacks its consumer key or token.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace LinqToTwitter
{
    public interface ICredentialStore
    {
        string ConsumerKey { get; set; }
        string ConsumerSecret { get; set; }
        string OAuthToken { get; set; }
        string OAuthTokenSecret { get; set; }
    }

    public class InMemoryCredentialStore : ICredentialStore
    {
        public string ConsumerKey { get; set; }
        public string ConsumerSecret { get; set; }
        public string OAuthToken { get; set; }
        public string OAuthTokenSecret { get; set; }
    }

    public interface IAuthorizer
    {
        ICredentialStore CredentialStore { get; set; }
    }

    public class PinAuthorizer : IAuthorizer
    {
        public ICredentialStore CredentialStore { get; set; }
    }

    public class Status
    {
        public ulong StatusID { get; set; }
        public string Text { get; set; }
    }

    public class User
    {
        public ulong UserID { get; set; }
    }

    public class TwitterContext
    {
        static long lastStatusId;
        readonly IAuthorizer authorizer;

        public TwitterContext(IAuthorizer authorizer)
        {
            this.authorizer = authorizer;
        }

        public Task<Status> TweetAsync(string status)
        {
            try
            {
                CheckCredentials();
                if (string.IsNullOrWhiteSpace(status))
                    throw new ArgumentException("status is required", nameof(status));
                Headless.Output.Line("[twitter] tweet: " + status);
                return Task.FromResult(new Status { StatusID = (ulong)Interlocked.Increment(ref lastStatusId), Text = status });
            }
            catch (Exception e)
            {
                return Task.FromException<Status>(e);
            }
        }

        public Task<User> CreateFriendshipAsync(ulong userID, bool follow)
        {
            try
            {
                CheckCredentials();
                Headless.Output.Line("[twitter] follow: " + userID);
                return Task.FromResult(new User { UserID = userID });
            }
            catch (Exception e)
            {
                return Task.FromException<User>(e);
            }
        }

        void CheckCredentials()
        {
            var store = authorizer.CredentialStore;
            if (string.IsNullOrEmpty(store.ConsumerKey))
                throw new UnauthorizedAccessException("Twitter refused the request: the credential store has no ConsumerKey");
            if (string.IsNullOrEmpty(store.OAuthToken))
                throw new UnauthorizedAccessException("Twitter refused the request: the credential store has no OAuthToken");
            if (string.IsNullOrEmpty(store.OAuthTokenSecret))
                throw new UnauthorizedAccessException("Twitter refused the request: the credential store has no OAuthTokenSecret");
        }
    }
}
