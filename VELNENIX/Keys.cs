/*
 * Process-wide settable values: the service base address, a device token and one flag.
 */
namespace VELNENIX
{
	public static class Keys
	{
		public static string WebServiceHost { get; set; } = "http://127.0.0.1:5080";

		public static string DeviceToken { get; set; } = "";

		public static bool CallToActionAffected { get; set; }
	}
}
