/*
 * Generic formatter that deserializes a plain JSON body into any IHttpWireContainer type T. It
 * wraps the item in an HttpItemContainer together with the response and a success notification.
 */
using VelnoVel.Core;
using VelnoVel.Core.Net.Http.Formatting;
using RestSharp.Portable;
using System.IO;

namespace VelnoVel.Core.Net.Http.Formatting
{
    public class HttpItemContainerMediaTypeFormatter<T> : IMediaTypeFormatter<HttpItemContainer<T>> where T : IHttpWireContainer
    {
        public HttpItemContainer<T> GetResponseData(IRestResponse response)
        {
            var container = new HttpItemContainer<T>();
            var data = HttpContainerExtensions.Deserialize<T>(new MemoryStream(response.RawBytes));

            container.Response = response;
            container.Item = data;
            container.Notification = Notification.Success();

            return container;
        }

        public static bool CanRead(IRestResponse response)
        {
            // The string must equal the bare media type exactly, and only a successful status
            // qualifies.
            return response.IsSuccess && response.ContentType == "application/json";
        }
    }
}
