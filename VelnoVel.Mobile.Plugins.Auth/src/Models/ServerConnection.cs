namespace VelnoVel.Mobile.Plugins.Auth.Models
{
	/// <summary>
	/// The server and connection a user logs on to.
	/// </summary>
	public class ServerConnection
	{
		public string ConnectionName { get; set; }

		public string ConnectionUrl { get; set; }

		public string ServerAlias { get; set; }

		public string ServerUrl { get; set; }

		public string ServerVersion { get; set; }
	}
}
