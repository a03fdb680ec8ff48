using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Core.Net.Http;
using VelnoVel.Core.Net.Http.Formatting;
using RestSharp.Portable;

namespace VelnoVel.Mobile.Plugins.Network.Http
{
    /// <summary>
    /// The server calls of the app: each sends the request and reads the reply by its media type. The Get...Container,
    /// GetEntity and GetItem calls and the writes return a container that tells success from failure (with the
    /// server's notification or error text); GetLookupCollection and GetSyncBatch return the data and throw a
    /// MxpRestResponseException when the server answers with a failure.
    /// </summary>
    public static class RestClientExtensions
    {
        public static async Task<HttpEntityMobileContainer> GetEntity(this IRestClient client, IRestRequest request)
        {
            var response = await client.Execute(request);
            if (HttpEntityMobileContainerMediaTypeFormatter.CanRead(response))
            {
                return new HttpEntityMobileContainerMediaTypeFormatter().GetResponseData(response);
            }
            return response.IsSuccess
                ? HttpEntityMobileContainer.UnknownContentType(request, response)
                : new HttpEntityMobileContainer { Response = response, Notification = ReadFailure(response) };
        }

        public static async Task<HttpEntityCollectionMobileContainer> GetEntityCollectionContainer(this IRestClient client, IRestRequest request)
        {
            var response = await client.Execute(request);
            if (HttpEntityCollectionMobileContainerMediaTypeFormatter.CanRead(response))
            {
                return new HttpEntityCollectionMobileContainerMediaTypeFormatter().GetResponseData(response);
            }
            return response.IsSuccess
                ? HttpEntityCollectionMobileContainer.UnknownContentType(request, response)
                : new HttpEntityCollectionMobileContainer { Response = response, Notification = ReadFailure(response) };
        }

        /// <summary>
        /// Reads a plain JSON item; on failure Item stays null.
        /// </summary>
        public static async Task<HttpItemContainer<T>> GetItem<T>(this IRestClient client, IRestRequest request) where T : IHttpWireContainer
        {
            var response = await client.Execute(request);
            if (HttpItemContainerMediaTypeFormatter<T>.CanRead(response))
            {
                return new HttpItemContainerMediaTypeFormatter<T>().GetResponseData(response);
            }
            return response.IsSuccess
                ? HttpItemContainer<T>.UnknownContentType(request, response)
                : new HttpItemContainer<T> { Response = response, Notification = ReadFailure(response) };
        }

        /// <summary>
        /// Reads a look-up collection: an entity collection whose items carry the fields of T as properties.
        /// </summary>
        public static async Task<List<T>> GetLookupCollection<T>(this IRestClient client, IRestRequest request)
        {
            var response = await client.Execute(request);
            if (!response.IsSuccess)
            {
                throw new MxpRestResponseException(request, response, ReadFailure(response));
            }
            if (response.ContentType != WebApiConstants.MediaTypes.LookupMediaType)
            {
                throw new MxpRestResponseException(request, response, HttpEntityCollectionMobileContainer.UnknownContentType(request, response).Notification);
            }

            var collection = new HttpEntityCollectionMobileContainerMediaTypeFormatter().GetResponseData(response).Data;
            return (collection.Items ?? new List<HttpEntityContainer>())
                .Select(item => (T)item.Extract(item.Properties ?? new Dictionary<string, object>(), typeof(T)))
                .ToList();
        }

        /// <summary>
        /// Reads one batch of server changes. A reply without a body gives null; a reply of another media type gives
        /// null and a warning.
        /// </summary>
        public static async Task<SyncBatch> GetSyncBatch(this IRestClient client, IRestRequest request, Notification warnings)
        {
            var response = await client.Execute(request);
            if (!response.IsSuccess)
            {
                throw new MxpRestResponseException(request, response, ReadFailure(response));
            }
            if (response.RawBytes == null || response.RawBytes.Length == 0)
            {
                return null;
            }

            var container = HttpSyncEntityBatchMobileContainerMediaTypeFormatter.CanRead(response)
                ? new HttpSyncEntityBatchMobileContainerMediaTypeFormatter().GetResponseData(response)
                : HttpSyncEntityBatchMobileContainer.UnknownContentType(request, response);
            warnings.AddRange(container.IsValid() ? container.GetWarnings() : container.Notification);
            return container.IsValid() ? new SyncBatch(container.Data) : null;
        }

        public static Task<HttpNotificationMobileContainer> Post(this IRestClient client, IRestRequest request)
        {
            return Send(client, request, Method.POST);
        }

        public static Task<HttpNotificationMobileContainer> Put(this IRestClient client, IRestRequest request)
        {
            return Send(client, request, Method.PUT);
        }

        public static Task<HttpNotificationMobileContainer> Patch(this IRestClient client, IRestRequest request)
        {
            return Send(client, request, Method.PATCH);
        }

        public static Task<HttpNotificationMobileContainer> Delete(this IRestClient client, IRestRequest request)
        {
            return Send(client, request, Method.DELETE);
        }

        /// <summary>
        /// A write succeeds with a 2xx reply that has no body or a notification body without failures; a failure
        /// always carries a notification (the server's, or one made from the reply).
        /// </summary>
        private static async Task<HttpNotificationMobileContainer> Send(IRestClient client, IRestRequest request, Method method)
        {
            request.Method = method;
            var response = await client.Execute(request);
            var hasBody = response.RawBytes != null && response.RawBytes.Length > 0;
            if (hasBody && HttpNotificationMobileContainerMediaTypeFormatter.CanRead(response))
            {
                var container = new HttpNotificationMobileContainerMediaTypeFormatter().GetResponseData(response);
                if (!response.IsSuccess && (container.Data == null || container.Data.Extract().IsValid()))
                {
                    container.Data = ReadFailure(response).BuildNotificationContainer();
                }
                return container;
            }
            if (response.IsSuccess)
            {
                return hasBody ? HttpNotificationMobileContainer.UnknownContentType(request, response) : new HttpNotificationMobileContainer { Response = response };
            }
            return new HttpNotificationMobileContainer { Response = response, Data = ReadFailure(response).BuildNotificationContainer() };
        }

        /// <summary>
        /// The failures a failed reply carries: its notification body, else its JSON error, else its status.
        /// </summary>
        private static Notification ReadFailure(IRestResponse response)
        {
            var hasBody = response.RawBytes != null && response.RawBytes.Length > 0;
            if (hasBody && HttpNotificationMobileContainerMediaTypeFormatter.CanRead(response))
            {
                var notification = new HttpNotificationMobileContainerMediaTypeFormatter().GetResponseData(response).Data?.Extract();
                if (notification != null && !notification.IsValid())
                {
                    return notification;
                }
            }
            else if (hasBody && HttpItemErrorMediaTypeFormatter.CanRead(response))
            {
                var error = new HttpItemErrorMediaTypeFormatter().GetResponseData(response);
                if (!string.IsNullOrEmpty(error?.ErrorDescription ?? error?.Error))
                {
                    return Notification.Failure(error.ErrorDescription ?? error.Error);
                }
            }
            return Notification.Failure(string.Format(CultureInfo.InvariantCulture, "{0} {1}", (int)response.StatusCode, response.StatusDescription));
        }
    }
}
