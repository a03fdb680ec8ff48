/*
 * Authenticates REST and HTTP requests with the tokens held in a shared AuthContext. Before a
 * request it adds the Authorization header from the context when an access token exists; on a 401
 * it asks the auth service for new tokens by refresh token and writes them back into the context,
 * so later pre-authentication uses them. A failed refresh sets a flag that turns off both
 * pre-authentication and challenge handling.
 */
using VelnoVel.Mobile.Core;
#region Using Directives

using System;
using System.Net;
using System.Threading.Tasks;
using VelnoVel.CoreXp.Http;
using VelnoVel.Core;
using VelnoVel.Mobile.Plugins.Auth.Models;
using RestSharp.Portable;

#endregion

namespace VelnoVel.Mobile.Plugins.Auth.Services
{
	/// <exclude />
	public class SyneDexOwinAuthenticator : IAuthenticator
	{
        /// <summary>
        /// Only HandleChallenge changes it; while true, CanHandleChallenge and both
        /// CanPreAuthenticate overloads return false, and only a successful refresh in
        /// HandleChallenge sets it back to false.
        /// </summary>
        private bool _authFailed;
	    private readonly IOperationContext<AuthContext> _context;
		private readonly ISyneDexAuthService _authService;        
		
		#region Constructors and Destructors

		public SyneDexOwinAuthenticator(ISyneDexAuthService authService, IOperationContext<AuthContext> context)
		{
            Check.ArgumentNotNull(authService, "authService");
		    _context = context;
			_authService = authService;
		}

		#endregion

        #region Interface Members

        public virtual bool CanHandleChallenge(IHttpClient client, IHttpRequestMessage request, ICredentials credentials, IHttpResponseMessage response)
		{
			return response.StatusCode == HttpStatusCode.Unauthorized && !_authFailed;
		}

        public bool CanPreAuthenticate(IRestClient client, IRestRequest request, ICredentials credentials)
        {
            return HasAuthorizationToken && !_authFailed;
        }

        public bool CanPreAuthenticate(IHttpClient client, IHttpRequestMessage request, ICredentials credentials)
        {
            return HasAuthorizationToken && !_authFailed;
        }

        public async Task HandleChallenge(IHttpClient client, IHttpRequestMessage request, ICredentials credentials, IHttpResponseMessage response)
        {
            var token = await _authService.GetTokenAsync(_context.Data.ServerUrl, _context.Data.ServerConnectionName, _context.Data.AuthRefreshToken);
            if (token != null)
            {
                _context.Data.UpdateTokens(token);
                _authFailed = false;
            }
            else
            {
                _authFailed = true;
            }
        }

		/// <summary>
		/// The REST overload replaces an existing Authorization value, while the HTTP overload
		/// below adds one only when none is present.
		/// </summary>
		public Task PreAuthenticate(IRestClient client, IRestRequest request, ICredentials credentials)
		{
			request.AddOrUpdateAuthHeader(_context.Data.AuthTokenType, _context.Data.AuthAccessToken);
		    return Task.FromResult<object>(null);
		}

        public Task PreAuthenticate(IHttpClient client, IHttpRequestMessage request, ICredentials credentials)
        {
            request.AddOrUpdateAuthHeader(_context.Data.AuthTokenType, _context.Data.AuthAccessToken);
            return Task.FromResult<object>(null);
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// With a null access token pre-authentication is skipped, so requests go out without the
        /// header and only a 401 challenge can obtain new tokens.
        /// </summary>
        protected bool HasAuthorizationToken { get { return _context.Data.AuthAccessToken != null; } }

        #endregion
    }
}
