/*
 * Obtains SyneDex auth tokens from the server's "api/Identity/Authenticate" endpoint, either by
 * user name and password during logon or by refresh token when an authenticator needs a new access
 * token. Both request builders send grant parameters, the app's API key as client_id and the
 * connection name as a header, then share one fetch routine that turns exceptions into a
 * notification. LogonAsync chains the password token request with an identity lookup through the
 * identity service and reports problems as notifications on the LogonResult instead of throwing.
 */
#region Using Directives

using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using VelnoVel.CoreXp.Http;
using VelnoVel.Mobile.Core;
using VelnoVel.Core;
using VelnoVel.Core.Net.Http;
using VelnoVel.Core.Net.Http.Formatting;
using VelnoVel.Mobile.Plugins.Auth.Models;
using VelnoVel.Mobile.Plugins.Auth.Resources;
using VelnoVel.Mobile.Plugins.Network.Http;
using RestSharp.Portable;

#endregion

namespace VelnoVel.Mobile.Plugins.Auth.Services
{
	/// <summary>
	///   Service for handling synedex authentication services
	/// </summary>
	/// <exclude />
	public class SyneDexAuthService : ISyneDexAuthService
	{
		#region Constructors and Destructors



        /// <summary>
        /// Both dependencies are required; a null argument fails its check before anything is
        /// stored.
        /// </summary>
        public SyneDexAuthService(IWebApiFactory webApi, ISyneDexIdentityService identityService)
		{
			Check.ArgumentNotNull(webApi, "webApi");
			Check.ArgumentNotNull(identityService, "identityService");
		    WebApi = webApi;
			IdentityService = identityService;
		}

		#endregion

        #region Private Methods

        /// <summary>
        /// Refresh-token grant; each call creates and disposes its own client and passes no
        /// authenticator to it.
        /// </summary>
        private async Task<HttpItemContainer<SyneDexAuthToken>> FetchTokenAsync(string serverUrl, string connectionName, string refreshToken)
        {
            using (var client = WebApi.CreateRestClient(new Uri(serverUrl), null))
            {
                // Trimming removes the leading slash, so the resource is the relative path
                // "api/Identity/Authenticate".
                var request = new RestRequest(HttpMethod.Post.ToMethod()) { Resource = "/api/Identity/Authenticate".Trim('/') };

                request.AddParameter("grant_type", "refresh_token", ParameterType.GetOrPost);
                request.AddParameter("refresh_token", refreshToken, ParameterType.GetOrPost);
                request.AddParameter("client_id", Mxp.App.ApiKey);
                request.AddHeader("ConnectionName", connectionName);

                return await GetTokenAsync(client, request);
            }
        }

        /// <summary>
        /// Password grant used by LogonAsync; same endpoint, client_id and header as the refresh
        /// request, but the server URL and connection name come from the ServerConnection.
        /// </summary>
        private async Task<HttpItemContainer<SyneDexAuthToken>> GetTokenAsync(LogonCredentials credentials, ServerConnection connection)
        {
            using (var client = WebApi.CreateRestClient(new Uri(connection.ServerUrl), null))
            {
                var request = new RestRequest(HttpMethod.Post.ToMethod()) { Resource = "/api/Identity/Authenticate".Trim('/') };

                request.AddParameter("grant_type", "password", ParameterType.GetOrPost);
                request.AddParameter("username", credentials.UserName, ParameterType.GetOrPost);
                request.AddParameter("password", credentials.Password, ParameterType.GetOrPost);
                request.AddParameter("client_id", Mxp.App.ApiKey);
                request.AddHeader("ConnectionName", connection.ConnectionName);

                return await GetTokenAsync(client, request);
            }
        }

        /// <summary>
        /// Any exception from sending or reading the response is logged and replaced by a new
        /// container carrying the fetch-failure message, so both callers only need to test the
        /// container instead of catching.
        /// </summary>
        private async Task<HttpItemContainer<SyneDexAuthToken>> GetTokenAsync(IRestClient client, IRestRequest request)
        {
            HttpItemContainer<SyneDexAuthToken> itemContainer;
            try
            {                
                itemContainer = await client.GetItem<SyneDexAuthToken>(request);
            }
            catch (Exception e)
            {
                Mxp.Logger.Error(e, "GetTokenAsync failed");
                itemContainer = new HttpItemContainer<SyneDexAuthToken>();
                itemContainer.Notification.Add(new NotificationItem(AppResources.MessageAuthTokenFetchFail));
            }
            return itemContainer;
        }        

        /// <summary>
        /// Returns true when the container is not valid, after logging a message that embeds the
        /// container's response message, with the generic logon-fail text passed as its fallback,
        /// and adding a notification to logonResult.
        /// </summary>
        private bool LogonFailed<T>(HttpItemContainer<T> container, LogonResult logonResult)
        {
            if (!container.IsValid())
            {
                var message = string.Format(CultureInfo.InvariantCulture, Resources.AppResources.MessageAuthLogonFail, container.ResponseMessage(AppResources.MessageLogonFail));
                Mxp.Logger.Error(message);
                logonResult.Notification.Add(new NotificationItem(container.ResponseMessage(message)));
                return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        ///   Identity Service
        /// </summary>
        /// <value> The identity service. </value>
        public ISyneDexIdentityService IdentityService { get; }

        public IWebApiFactory WebApi { get; }

        /// <summary>
        /// Used by SyneDexOwinAuthenticator after a 401; returns null instead of throwing when the
        /// refresh fails, and that caller treats null as a failed refresh.
        /// </summary>
        public async Task<SyneDexAuthToken> GetTokenAsync(string serverUrl, string connectionName, string refreshToken)
        {
            SyneDexAuthToken retToken = null;
            var container = await FetchTokenAsync(serverUrl, connectionName, refreshToken);
            if (container.IsValid())
            {
                retToken = container.Item;
            }
            else
            {
                Mxp.Logger.Error("Auth: Logon failed when trying to refresh the token from the server");
            }
            return retToken;
        }

        /// <summary>
        ///   Perform Logon with the given credentials and connection
        /// </summary>
        /// <param name="credentials"> Credentials </param>
        /// <param name="connection"> Connection </param>
        public async Task<LogonResult> LogonAsync(LogonCredentials credentials, ServerConnection connection)
        {
            Check.ArgumentNotNull(credentials, "credentials");
            Check.ArgumentNotNull(connection, "connection");
            Mxp.Logger.Debug("Auth: Logon ONLINE: Connection: {0}", connection.ConnectionName);

            var logonResult = new LogonResult();

            var container = await GetTokenAsync(credentials, connection);

            // Only a valid token leads to the identity request; otherwise the result holds just
            // the failure notification.
            if (!LogonFailed(container, logonResult))
            {
                var token = container.Item;

                var identity = await IdentityService.GetTokenIdentityAsync(token, connection);

                // The token, connection, credentials and identity are set together and only when
                // an identity came back; a null identity leaves them all unset and adds a
                // notification instead.
                if (identity != null)
                {
                    logonResult.AuthToken = token;
                    logonResult.Connection = connection;
                    logonResult.Credentials = credentials;
                    logonResult.Identity = identity;
                }
                else
                {
                    var msg = AppResources.MessageFetchIdentityFailed;
                    Mxp.Logger.Error(msg);
                    logonResult.Notification.Add(new NotificationItem(msg));
                }
            }

            return logonResult;
        }

        /// <summary>
        /// No server call is made; the returned task is already complete.
        /// </summary>
        public Task LogoutAsync()
        {
            return Task.FromResult<object>(null);
        }
	}
}
