/*
 * Deserializes a JSON body into an HttpItemError.
 */
using VelnoVel.Core;
using VelnoVel.Core.Net.Http.Formatting;
using RestSharp.Portable;
using System.IO;

namespace VelnoVel.Core.Net.Http.Formatting
{
    public class HttpItemErrorMediaTypeFormatter : IMediaTypeFormatter<HttpItemError>
    {
        public HttpItemError GetResponseData(IRestResponse response)
        {
            return HttpContainerExtensions.Deserialize<HttpItemError>(new MemoryStream(response.RawBytes));
        }

        public static bool CanRead(IRestResponse response)
        {
            // Unlike the item formatter, this check ignores the status code, so it matches failed
            // responses as well.
            return response.ContentType == "application/json";
        }
    }
}
