using System;
using System.Net.Http;
using VelnoVel.Core.Net.Http;
using RestSharp.Portable;
using RestSharp.Portable.HttpClient;

namespace VelnoVel.Mobile.Plugins.Network.Http
{
    /// <summary>
    /// Creates the clients the services talk to the server with: REST clients (with an authenticator for signed-in
    /// calls), plain HTTP clients for raw file transfers.
    /// </summary>
    public class WebApiFactory : WebApiFactoryBase
    {
        public override IHttpClient CreateHttpClient(Uri baseAddress)
        {
            return new DefaultHttpClient(baseAddress);
        }

        public override IRestClient CreateRestClient(Uri baseAddress, IAuthenticator authenticator = null)
        {
            return new RestClient(baseAddress) { Authenticator = authenticator };
        }

        /// <summary>
        /// Without a timeout the client keeps HttpClient's default.
        /// </summary>
        public override System.Net.Http.HttpClient CreateStandardHttpClient(Uri baseAddress, TimeSpan? timeout = null)
        {
            var client = new System.Net.Http.HttpClient { BaseAddress = baseAddress };
            if (timeout.HasValue)
            {
                client.Timeout = timeout.Value;
            }
            return client;
        }
    }
}
