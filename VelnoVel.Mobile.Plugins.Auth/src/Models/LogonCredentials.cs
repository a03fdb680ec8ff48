/*
 * Holds the user name and password used for a log-on attempt.
 */
namespace VelnoVel.Mobile.Plugins.Auth.Models
{
	public class LogonCredentials
	{
		public string UserName { get; set; }

		public string Password { get; set; }
	}
}
