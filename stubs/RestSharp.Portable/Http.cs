// Stand-in for RestSharp.Portable: the HTTP-level abstractions (IHttpClient, IHttpRequestMessage, IHttpResponseMessage, IHttpHeaders, IAuthenticator) over System.Net.Http.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace RestSharp.Portable
{
    public interface IHttpHeaders
    {
        void Add(string name, string value);

        bool Contains(string name);

        IEnumerable<string> GetValues(string name);
    }

    public interface IHttpRequestMessage : IDisposable
    {
        IHttpHeaders Headers { get; }
    }

    public interface IHttpResponseMessage : IDisposable
    {
        HttpStatusCode StatusCode { get; }
    }

    public interface IHttpClient : IDisposable
    {
        Task<IHttpResponseMessage> SendAsync(IHttpRequestMessage request);
    }

    /// <summary>
    /// Adds credentials to requests before they are sent and answers a server's challenge (e.g. a
    /// 401), after which the request is sent once more.
    /// </summary>
    public interface IAuthenticator
    {
        bool CanPreAuthenticate(IRestClient client, IRestRequest request, ICredentials credentials);

        bool CanPreAuthenticate(IHttpClient client, IHttpRequestMessage request, ICredentials credentials);

        bool CanHandleChallenge(IHttpClient client, IHttpRequestMessage request, ICredentials credentials, IHttpResponseMessage response);

        Task PreAuthenticate(IRestClient client, IRestRequest request, ICredentials credentials);

        Task PreAuthenticate(IHttpClient client, IHttpRequestMessage request, ICredentials credentials);

        Task HandleChallenge(IHttpClient client, IHttpRequestMessage request, ICredentials credentials, IHttpResponseMessage response);
    }

    /// <summary>
    /// Message headers together with the content headers (Content-Type, Content-Length, ...).
    /// GetValues of a header that is not there is empty.
    /// </summary>
    internal sealed class HttpHeadersAdapter : IHttpHeaders
    {
        private readonly HttpHeaders _headers;
        private readonly Func<HttpContent> _content;

        public HttpHeadersAdapter(HttpHeaders headers, Func<HttpContent> content)
        {
            _headers = headers;
            _content = content;
        }

        public void Add(string name, string value)
        {
            _headers.TryAddWithoutValidation(name, value);
        }

        public bool Contains(string name)
        {
            return _headers.Contains(name) || (_content()?.Headers.Contains(name) ?? false);
        }

        public IEnumerable<string> GetValues(string name)
        {
            IEnumerable<string> values;
            var content = _content();
            if (_headers.TryGetValues(name, out values) || (content != null && content.Headers.TryGetValues(name, out values)))
                return values.ToList();
            return Enumerable.Empty<string>();
        }
    }

    /// <summary>
    /// A copy of a reply's headers (message and content headers), readable after the reply is disposed.
    /// </summary>
    internal sealed class HttpHeadersSnapshot : IHttpHeaders
    {
        private readonly Dictionary<string, List<string>> _headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        public HttpHeadersSnapshot(HttpResponseMessage message)
        {
            var headers = message.Content == null ? message.Headers : message.Headers.Concat(message.Content.Headers);
            foreach (var header in headers)
                foreach (var value in header.Value)
                    Add(header.Key, value);
        }

        public void Add(string name, string value)
        {
            List<string> values;
            if (!_headers.TryGetValue(name, out values))
                _headers[name] = values = new List<string>();
            values.Add(value);
        }

        public bool Contains(string name)
        {
            return _headers.ContainsKey(name);
        }

        public IEnumerable<string> GetValues(string name)
        {
            List<string> values;
            return _headers.TryGetValue(name, out values) ? values.ToList() : new List<string>();
        }
    }

    internal sealed class HttpRequestMessageAdapter : IHttpRequestMessage
    {
        public HttpRequestMessageAdapter(HttpRequestMessage message)
        {
            Message = message;
            Headers = new HttpHeadersAdapter(message.Headers, () => message.Content);
        }

        public HttpRequestMessage Message { get; }

        public IHttpHeaders Headers { get; }

        public void Dispose()
        {
            Message.Dispose();
        }
    }

    internal sealed class HttpResponseMessageAdapter : IHttpResponseMessage
    {
        public HttpResponseMessageAdapter(HttpResponseMessage message)
        {
            Message = message;
        }

        public HttpResponseMessage Message { get; }

        public HttpStatusCode StatusCode => Message.StatusCode;

        public void Dispose()
        {
            Message.Dispose();
        }
    }
}
