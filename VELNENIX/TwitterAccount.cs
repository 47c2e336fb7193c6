/*
 * Holds a Twitter consumer key and secret, an OAuth token pair and a status text.
 */
namespace VELNENIX
{
	public class TwitterAccount
	{
		public string ConsumerKey { get; set; }
		public string ConsumerSecret { get; set; }
		public string OAuthToken { get; set; }
		public string OAuthTokenSecret { get; set; }
		public string Status { get; set; }
	}
}
