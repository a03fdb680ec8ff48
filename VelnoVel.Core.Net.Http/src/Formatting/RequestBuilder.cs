/*
 * Builds one request to a resource, either as a RestSharp RestRequest or as an HttpRequestMessage.
 * Both outputs share the URL segments, but the body sits in two separate slots: object content is
 * used only by Build, and HttpContent only by BuildHttpRequest. Content is held as a callback and
 * evaluated each time a build method runs.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using VelnoVel.Core.Net.Http.Hypermedia;
using VelnoVel.CoreXp.Http;
using RestSharp.Portable;

namespace VelnoVel.Core.Net.Http.Formatting
{
    public class RequestBuilder
    {
        private readonly IDictionary<string, object> _urlSegments;
        private readonly HttpMethod _method;
        private readonly string _resource;
        /// <summary>
        /// Holds the body for Build. It may yield null, and then no body is added.
        /// </summary>
        private Func<object> _contentCallback;
        private Func<HttpContent> _httpContentCallback;

        internal RequestBuilder(string resource, HttpMethod method)
        {
            _resource = resource;
            _method = method;
            _urlSegments = new Dictionary<string, object>();
        }

        public static RequestBuilder CreateFor(IHypermediaRef reference)
        {
            return new RequestBuilder(reference.Href, reference.ToHttpMethod());
        }

        public static RequestBuilder CreateFor(string resource)
        {
            return new RequestBuilder(resource, null);
        }

        public static RequestBuilder CreateFor(string resource, HttpMethod method)
        {
            return new RequestBuilder(resource, method);
        }

        /// <summary>
        /// Lets a builder be assigned directly to a RestRequest, which runs Build.
        /// </summary>
        public static implicit operator RestRequest(RequestBuilder results)
        {
            return results.Build();
        }

        public RequestBuilder AddUrlSegment(string name, object value)
        {
            // Dictionary.Add throws ArgumentException when the same segment name is added twice.
            _urlSegments.Add(name, value);

            return this;
        }

        public RestRequest Build()
        {
            var restRequest = new RestRequest(_resource)
            {
                Method = _method.ToMethod()
            };

            foreach (var urlSegment in _urlSegments)
            {
                restRequest.AddUrlSegment(urlSegment.Key, urlSegment.Value);
            }

            var content = (object)null;

            if (_contentCallback != null)
            {
                // The callback runs on each Build call, so a Func passed to WithContent can supply
                // fresh content every time.
                content = _contentCallback();
            }

            if (content != null)
            {
                SetSerializer(restRequest, content);
                restRequest.AddBody(content);
            }
            return restRequest;
        }

        public HttpRequestMessage BuildHttpRequest()
        {
            var finalResourceString = _resource;

            foreach (var urlSegment in _urlSegments)
            {
                // Replaces each {name} by plain case-sensitive text replacement: resource
                // "items/{id}" with segment id = 42 becomes "items/42". Placeholders without a
                // segment stay as literal text, and each value must be non-null because ToString
                // is called on it.
                finalResourceString = finalResourceString.Replace("{" + urlSegment.Key + "}", urlSegment.Value.ToString());
            }

            var content = (HttpContent)null;

            if (_httpContentCallback != null)
            {
                content = _httpContentCallback();
            }

            var request = new HttpRequestMessage(_method, finalResourceString);

            if (content != null)
            {
                request.Content = content;
            }

            return request;
        }

        /// <summary>
        /// Wraps the fixed object in a callback so both object overloads share one slot. A later
        /// WithContent call replaces the earlier body.
        /// </summary>
        public RequestBuilder WithContent(object input)
        {
            _contentCallback = () => input;

            return this;
        }

        public RequestBuilder WithContent(Func<object> input)
        {
            _contentCallback = input;

            return this;
        }

        /// <summary>
        /// An argument typed as HttpContent selects this overload, which fills the BuildHttpRequest
        /// slot rather than the Build one.
        /// </summary>
        public RequestBuilder WithContent(HttpContent content)
        {
            _httpContentCallback = () => content;

            return this;
        }

        public RequestBuilder WithContent(Func<HttpContent> contentCallback)
        {
            _httpContentCallback = contentCallback;

            return this;
        }

        private void SetSerializer(RestRequest request, object content)
        {
            // Checked in order, so the first match wins: an object that is both an IHttpEntity and
            // a sequence of them gets the single-entity serializer. Content that matches none
            // keeps the request's default serializer.
            if (content is IHttpEntity)
            {
                request.Serializer = new HttpEntitySerializer();
            }
            else if (content is IEnumerable<IHttpEntity>)
            {
                request.Serializer = new HttpEntityCollectionSerializer();
            }
            else if (content is HttpPatchContainer)
            {
                request.Serializer = new HttpPatchContainerSerializer();
            }

            if (content is MultipartFormDataContent)
            {
                request.Serializer = new MultipartFormDataContentSerializer();
            }
        }
    }
}
