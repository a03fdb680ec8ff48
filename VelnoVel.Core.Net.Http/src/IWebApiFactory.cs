/*
 * Creates clients bound to a base address: a wrapped HTTP client, a RestSharp client with an
 * optional authenticator, or a standard HttpClient with an optional timeout.
 */
using System;
using System.Net.Http;
using RestSharp.Portable;

namespace VelnoVel.Core.Net.Http
{
    public interface IWebApiFactory
    {
        IHttpClient CreateHttpClient(Uri baseAddress);
        IRestClient CreateRestClient(Uri baseAddress, IAuthenticator authenticator = null);
        HttpClient CreateStandardHttpClient(Uri baseAddress, TimeSpan? timeout = null);
    }
}
