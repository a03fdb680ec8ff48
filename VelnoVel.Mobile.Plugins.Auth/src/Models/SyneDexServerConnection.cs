#region Using Directives

using VelnoVel.Core.Net.Http.Formatting;

#endregion

namespace VelnoVel.Mobile.Plugins.Auth.Models
{
	/// <summary>
	/// A connection the server offers, with the URL of its "Connection" link.
	/// </summary>
	public class SyneDexServerConnection : IHttpEntity
	{
		public string Name { get; set; }

		public string ProductVersion { get; set; }

		public string UrlLink { get; set; }
	}
}
