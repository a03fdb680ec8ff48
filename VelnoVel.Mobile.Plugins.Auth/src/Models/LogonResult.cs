#region Using Directives

using VelnoVel.Core;

#endregion

namespace VelnoVel.Mobile.Plugins.Auth.Models
{
	/// <summary>
	/// The outcome of a log-on: the token, identity, connection and credentials when it succeeded, the reasons in
	/// Notification when it did not.
	/// </summary>
	public class LogonResult
	{
		public LogonResult()
		{
			Notification = new Notification();
		}

		public Notification Notification { get; }

		public SyneDexAuthToken AuthToken { get; set; }

		public ServerConnection Connection { get; set; }

		public LogonCredentials Credentials { get; set; }

		public SyneDexIdentity Identity { get; set; }
	}
}
