/*
 * Holds a Facebook access token and a status text.
 */
namespace VELNENIX
{
	public class FacebookAccount
	{
		public string AccessToken { get; set; }
		public string Status { get; set; }
	}
}
