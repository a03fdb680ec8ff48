/*
 * Fetches the identity that owns a newly issued token. It wraps the token and connection in an
 * AuthOperation, opens a REST client whose authenticator attaches the token and can refresh it
 * after a 401, and sends a GET to the connection-specific identity URL. A found identity is also
 * reported to insights; any failure is logged and yields null.
 */
#region Using Directives

using System;
using System.Net.Http;
using System.Threading.Tasks;
using VelnoVel.CoreXp.Http;
using VelnoVel.Core.Net.Http;
using VelnoVel.Mobile.Core;
using VelnoVel.Core;
using VelnoVel.Core.Net.Http.Formatting;
using VelnoVel.Mobile.Plugins.Auth.Models;
using VelnoVel.Mobile.Plugins.Auth.Resources;
using VelnoVel.Mobile.Plugins.Network.Http;
using RestSharp.Portable;

#endregion

namespace VelnoVel.Mobile.Plugins.Auth.Services
{
	/// <exclude />
	public class SyneDexIdentityService : ISyneDexIdentityService
	{
		#region Constants

		/// <summary>
		/// The {cnn} segment is replaced per request with the connection name, so a connection
		/// named "Main" gives "api/Main/Identity".
		/// </summary>
		public const string IdentityUrl = "api/{cnn}/Identity";

		#endregion

		#region Constructors and Destructors

		public SyneDexIdentityService(IWebApiFactory webApi)
		{
			Check.ArgumentNotNull(webApi, "webApi");
			WebApi = webApi;
		}

		#endregion

        #region Private Methods

        /// <summary>
        /// Copies the server URL, connection name and all three token parts into a new context, so
        /// a refresh during this request updates that context and leaves the passed token object as
        /// it was.
        /// </summary>
        private AuthOperation CreateAuthContext(SyneDexAuthToken token, ServerConnection connection)
        {
            return new AuthOperation(new AuthContext(connection.ServerUrl, connection.ConnectionName, token.TokenType, token.AccessToken, token.RefreshToken));
        }

        #endregion

        public IWebApiFactory WebApi { get; private set; }

		#region Public Methods and Operators

		/// <summary>
		/// Fetch the identity that belongs to the given token
		/// </summary>
		/// <param name="token">Token</param>
		/// <param name="connection">Connection</param>
		public async Task<SyneDexIdentity> GetTokenIdentityAsync(SyneDexAuthToken token, ServerConnection connection)
		{
			Check.ArgumentNotNull(token, "token");
			Check.ArgumentNotNull(connection, "connection");

			SyneDexIdentity retIdentity = null;
			using (var client = WebApi.CreateAuthRestClient(CreateAuthContext(token, connection)))
			{
                client.AddFendezoContentTypes();

				var request = new RestRequest(HttpMethod.Get.ToMethod()) { Resource = IdentityUrl }.AddUrlSegment("cnn", connection.ConnectionName);

				// Exceptions from the request or from extracting the identity are logged and
				// swallowed, leaving retIdentity null, which LogonAsync reports as a failed
				// identity fetch.
				try
				{
					var container = await client.GetEntity(request);
					if (container.IsValid())
					{
                        retIdentity = container.Data.Extract<SyneDexIdentity>();
						Mxp.Insights.AddIdentity(retIdentity);
					}
					else
					{
						Mxp.Logger.Error(container.GetFailureMessage);
					}
				}
				catch (Exception e)
				{
					Mxp.Logger.Error(e, "GetTokenIdentityAsync error");
				}
			}
			return retIdentity;
		}

		#endregion
	}
}
