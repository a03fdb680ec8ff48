/*
 * Helpers that attach an "Authorization" header, built as the token type, a space and the access
 * token, and that build REST clients authenticated against an AuthContext's server.
 * CreateAuthRestClient sets up a SyneDexOwinAuthenticator over a new SyneDexAuthService, so
 * requests from that client get the header before sending and try a token refresh after a 401.
 * Auth resolves the registered auth service from the container.
 */
#region Using Directives

using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using VelnoVel.CoreXp.Http;
using VelnoVel.Core.Net.Http;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Plugins.Auth.Models;
using VelnoVel.Mobile.Plugins.Auth.Services;
using Newtonsoft.Json.Linq;
using RestSharp.Portable;

#endregion

namespace VelnoVel.Mobile.Plugins.Auth
{
	public static class AuthPluginExtensions
	{
        /// <summary>
        /// Finds the last Authorization header parameter, matched case-insensitively, and
        /// overwrites its value, or adds one when there is none. For type "Bearer" and token "abc"
        /// the value is "Bearer abc".
        /// </summary>
        public static void AddOrUpdateAuthHeader(this IRestRequest request, string authTokenType, string authAccessToken)
        {
            var header = request.Parameters.LastOrDefault(p => p.Type == ParameterType.HttpHeader && p.Name.Equals("Authorization", StringComparison.OrdinalIgnoreCase));
            var headerValue = string.Format(CultureInfo.InvariantCulture, "{0} {1}", authTokenType, authAccessToken);
            if (header == null)
            {
                request.AddParameter("Authorization", headerValue, ParameterType.HttpHeader);
            }
            else
            {                
                header.Value = headerValue;
            }
        }

        /// <summary>
        /// Adds the header only when none is present; an existing Authorization header is left
        /// unchanged.
        /// </summary>
        public static void AddOrUpdateAuthHeader(this IHttpRequestMessage message, string authTokenType, string authAccessToken)
        {
            if (!message.Headers.Contains("Authorization"))
            {
                var headerValue = string.Format(CultureInfo.InvariantCulture, "{0} {1}", authTokenType, authAccessToken);
                message.Headers.Add("Authorization", headerValue);
            }
        }
        /// <summary>
        /// Same add-only behaviour for a System.Net.Http request message.
        /// </summary>
        public static void AddOrUpdateAuthHeader(this HttpRequestMessage message, string authTokenType, string authAccessToken)
        {
            if (!message.Headers.Contains("Authorization"))
            {
                var headerValue = string.Format(CultureInfo.InvariantCulture, "{0} {1}", authTokenType, authAccessToken);
                message.Headers.Add("Authorization", headerValue);
            }
        }

	    /// <summary>
	    /// Resolves from the container, so the result is whatever IoCAuthModule registered for
	    /// ISyneDexAuthService.
	    /// </summary>
	    public static ISyneDexAuthService Auth(this IMxpApp app)
	    {
	        return Mxp.IoC.Resolve<ISyneDexAuthService>();
	    }

        /// <summary>
        /// Builds its own auth and identity services from the same factory instead of resolving
        /// them, and the authenticator shares the given context, so refreshed tokens are written
        /// into context.Data.
        /// </summary>
        public static IRestClient CreateAuthRestClient(this IWebApiFactory factory, IOperationContext<AuthContext> context)
        {
            var authService = new SyneDexAuthService(factory, new SyneDexIdentityService(factory));
            return factory.CreateRestClient(new Uri(context.Data.ServerUrl), new SyneDexOwinAuthenticator(authService, context));
        }

        /// <summary>
        /// Only the server URL is read from the context; the given authenticator handles everything
        /// else.
        /// </summary>
        public static IRestClient CreateAuthRestClient(this IWebApiFactory factory, IOperationContext<AuthContext> context, IAuthenticator authenticator)
        {
            return factory.CreateRestClient(new Uri(context.Data.ServerUrl), authenticator);
        }
	}
}
