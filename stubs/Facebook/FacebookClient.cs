// Stands in for the Facebook C# SDK (NuGet "Facebook", namespace Facebook), which no registry serves.
// The Graph service cannot be reached here, so this is a plain stand-in: each post is printed on the
// text screen as "[facebook] post <path>: message=<message> link=<link>" (line breaks inside a value are
// printed as spaces, so a post stays one line), and a post without an access token faults, as the
// service would refuse it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Facebook
{
    public class FacebookClient
    {
        static long lastPostId;

        public FacebookClient(string accessToken)
        {
            AccessToken = accessToken;
        }

        public string AccessToken { get; }

        /// <summary>
        /// Posts the parameters (an anonymous object's properties) to the Graph path.
        /// The result is the new object's id, as the Graph answers: a dictionary with "id".
        /// </summary>
        public Task<object> PostTaskAsync(string path, object parameters)
        {
            try
            {
                if (string.IsNullOrEmpty(AccessToken))
                    throw new UnauthorizedAccessException("Facebook refused the post: no access token");
                var values = parameters.GetType().GetRuntimeProperties().ToDictionary(p => p.Name, p => p.GetValue(parameters));
                values.TryGetValue("message", out var message);
                values.TryGetValue("link", out var link);
                Headless.Output.Line("[facebook] post " + path + ": message=" + OneLine(message) + " link=" + OneLine(link));

                object answer = new Dictionary<string, object> { ["id"] = "post_" + Interlocked.Increment(ref lastPostId) };
                return Task.FromResult(answer);
            }
            catch (Exception e)
            {
                return Task.FromException<object>(e);
            }
        }

        static string OneLine(object value) =>
            value == null ? "" : Regex.Replace(value.ToString(), @"[\r\n]+", " ").Trim();
    }
}
