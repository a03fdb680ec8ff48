/*
 * Abstract factory that leaves every client creation to subclasses: a custom HTTP client, a
 * RestSharp client with an optional authenticator, and a standard HttpClient with an optional
 * timeout.
 */
using RestSharp.Portable;
using System;
using System.Net.Http;

namespace VelnoVel.Core.Net.Http
{
	public abstract class WebApiFactoryBase : IWebApiFactory
	{
		#region IWebApiFactory Members

		public abstract IHttpClient CreateHttpClient(Uri baseAddress);

		public abstract IRestClient CreateRestClient(Uri baseAddress, IAuthenticator authenticator = null);

		public abstract HttpClient CreateStandardHttpClient(Uri baseAddress, TimeSpan? timeout = null);

		#endregion IWebApiFactory Members
	}
}
