#region Using Directives

using Newtonsoft.Json;
using VelnoVel.Core.Net.Http.Formatting;

#endregion

namespace VelnoVel.Mobile.Plugins.Auth.Models
{
	/// <summary>
	/// The bearer token the server issues at log-on (OAuth token reply); Issued and Expires are kept as the server
	/// wrote them.
	/// </summary>
	public class SyneDexAuthToken : IHttpWireContainer
	{
		[JsonProperty("access_token")]
		public string AccessToken { get; set; }

		[JsonProperty("token_type")]
		public string TokenType { get; set; }

		[JsonProperty("expires_in")]
		public int ExpiresIn { get; set; }

		[JsonProperty("refresh_token")]
		public string RefreshToken { get; set; }

		[JsonProperty(".issued")]
		public string Issued { get; set; }

		[JsonProperty(".expires")]
		public string Expires { get; set; }
	}
}
