/*
 * Plain account record holding an email, a full name and a password.
 */
namespace VELNENIX
{
	public class Account
	{
		public string Email { get; set; }
		public string FullName { get; set; }
		public string Password { get; set; }
	}
}
