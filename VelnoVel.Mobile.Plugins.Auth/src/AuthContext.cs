#region Using Directives

using System;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Plugins.Auth.Models;

#endregion

namespace VelnoVel.Mobile.Plugins.Auth
{
	/// <summary>
	/// Holds the server, connection and current token set for one authenticated session; the
	/// authenticator reads the tokens from here before each request, so a refresh is seen by every
	/// later request through the same context.
	/// </summary>
	public class AuthContext
	{
		public AuthContext(string serverUrl, string connectionName, string tokenType, string accessToken, string refreshToken)
		{
			ServerUrl = serverUrl;
			ServerConnectionName = connectionName;
			AuthTokenType = tokenType;
			AuthAccessToken = accessToken;
			AuthRefreshToken = refreshToken;
		}

		#region Public properties


		/// <summary>
		///   Authentication Access Token
		/// </summary>
		public string AuthAccessToken { get; protected set; }

		/// <summary>
		///   Authentication Refresh Token
		/// </summary>
		public string AuthRefreshToken { get; protected set; }

		/// <summary>
		///   Authentication Token Type
		/// </summary>
		public string AuthTokenType { get; protected set; }

		/// <summary>
		///   Server Connection Name
		/// </summary>
		public string ServerConnectionName { get; protected set; }


		/// <summary>
		///   Url to the SyneDex Server
		/// </summary>
		public string ServerUrl { get; protected set; }

	    public bool ContextUpdated { get; protected set; }

        /// <summary>
        /// Replaces all three token values together so the type, access token and refresh token
        /// always come from the same server response; ContextUpdated then stays true for the life
        /// of this object.
        /// </summary>
        internal void UpdateTokens(SyneDexAuthToken token)
        {
            AuthAccessToken = token.AccessToken;
            AuthRefreshToken = token.RefreshToken;
            AuthTokenType = token.TokenType;
            ContextUpdated = true;
        }
		#endregion Public properties
	}
}
