/*
 * Asks a server which connections it offers, by sending an unauthenticated GET to its "api/"
 * resource and reading the returned entity collection. Each entry becomes a
 * SyneDexServerConnection whose UrlLink is set from its "Connection" link. A transport exception
 * is logged and rethrown as MxpException, and an invalid response is logged and thrown as
 * MxpRestResponseException, so a caller gets either a list or an exception.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using VelnoVel.CoreXp.Http;
using VelnoVel.Mobile.Core;
using VelnoVel.Core;
using VelnoVel.Core.Net.Http;
using VelnoVel.Core.Net.Http.Formatting;
using VelnoVel.Core.Net.Http.Hypermedia;
using VelnoVel.Mobile.Plugins.Auth.Models;
using VelnoVel.Mobile.Plugins.Network.Http;
using RestSharp.Portable;

#endregion

namespace VelnoVel.Mobile.Plugins.Auth.Services
{
	/// <exclude />
	public class SyneDexConnectionService : ISyneDexConnectionService
	{
		#region Fields

		private readonly IWebApiFactory _webApi;

		#endregion

		#region Constructors and Destructors

		public SyneDexConnectionService(IWebApiFactory webApi)
		{
			Check.ArgumentNotNull(webApi, "webApi");
			_webApi = webApi;
		}

		#endregion

		#region Public Methods and Operators

		/// <summary>
		/// Fetch Server Connections
		/// </summary>
		/// <param name="serverUrl">Server Url</param>
		/// <returns>List of server connections</returns>
		public async Task<List<SyneDexServerConnection>> FetchServerConnectionsAsync(string serverUrl)
		{
			var retConnections = new List<SyneDexServerConnection>();
			// The client is disposed when the using block ends, which happens before the list is
			// returned.
			using (var restClient = GetRestClient(serverUrl))
			{
				var request = RequestBuilder.CreateFor("api/", HttpMethod.Get).Build();

				HttpEntityCollectionMobileContainer container;
				try
				{
					container = await restClient.GetEntityCollectionContainer(request);
				}
				catch (Exception e)
				{
					Mxp.Logger.Error(e, "Fetch Server Connections Failed");
					// The original exception's inner exception is passed on, not the caught
					// exception itself.
					throw new MxpException(e.Message, e.InnerException);
				}

				if (container.IsValid())
				{
					// Each pair is a connection and the URL of its "Connection" GET link.
					var items = container.Data.ExtractWithLinkValue<SyneDexServerConnection>("Connection", HttpMethod.Get, RelationType.Menu);
					foreach (var pair in items)
					{
						var item = pair.Key;
						item.UrlLink = pair.Value;
						// A connection whose link is missing is still added with a null UrlLink;
						// only a warning is logged.
						if (item.UrlLink == null)
						{
							Mxp.Logger.Warn("Auth: Connection Link could not be found for server {0} and connection {1}", serverUrl, item.Name);
						}
						retConnections.Add(item);
					}
				}
				else
				{
					Mxp.Logger.Error("Auth: FetchServerConnectionsAsync EntityCollectionContainer is invalid");
					throw new MxpRestResponseException(request, container);
				}
			}
			// This can be an empty list when a valid response holds no connections.
			return retConnections;
		}

		private IRestClient GetRestClient(string url)
		{
			// A null authenticator is passed, so no Authorization header is sent.
			return _webApi.CreateRestClient(new Uri(url), null);
		}

		#endregion
	}
}
