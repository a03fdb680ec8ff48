/*
 * Fetches, for a server URL, the connections that server offers, each with its name, product
 * version and link.
 */
#region Using Directives

using System.Collections.Generic;
using System.Threading.Tasks;
using VelnoVel.Mobile.Plugins.Auth.Models;

#endregion

namespace VelnoVel.Mobile.Plugins.Auth.Services
{
	public interface ISyneDexConnectionService
	{
		Task<List<SyneDexServerConnection>> FetchServerConnectionsAsync(string serverUrl);
	}
}
