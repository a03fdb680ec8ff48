#region Using Directives

using System.Threading.Tasks;
using VelnoVel.Mobile.Plugins.Auth.Models;

#endregion

namespace VelnoVel.Mobile.Plugins.Auth.Services
{
	public interface ISyneDexAuthService
	{
		/// <summary>
		/// Trades a refresh token for a new token; null when the server refuses.
		/// </summary>
		Task<SyneDexAuthToken> GetTokenAsync(string serverUrl, string connectionName, string refreshToken);

		Task<LogonResult> LogonAsync(LogonCredentials credentials, ServerConnection connection);

		Task LogoutAsync();
	}
}
