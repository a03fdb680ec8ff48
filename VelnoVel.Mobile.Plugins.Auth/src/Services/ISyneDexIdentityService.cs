#region Using Directives

using System.Threading.Tasks;
using VelnoVel.Mobile.Plugins.Auth.Models;

#endregion

namespace VelnoVel.Mobile.Plugins.Auth.Services
{
	public interface ISyneDexIdentityService
	{
		/// <summary>
		/// The identity the token belongs to; null when it cannot be fetched.
		/// </summary>
		Task<SyneDexIdentity> GetTokenIdentityAsync(SyneDexAuthToken token, ServerConnection connection);
	}
}
