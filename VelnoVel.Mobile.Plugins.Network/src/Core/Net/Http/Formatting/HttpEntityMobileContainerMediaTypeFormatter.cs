/*
 * Builds an HttpEntityMobileContainer from a successful single-entity response. CanRead gates on
 * status and the exact entity media type. GetResponseData then deserializes RawBytes and marks the
 * result successful.
 */
using VelnoVel.Core;
using VelnoVel.Core.Net.Http.Formatting;
using RestSharp.Portable;
using System.IO;

namespace VelnoVel.Core.Net.Http.Formatting
{
    public class HttpEntityMobileContainerMediaTypeFormatter : IMediaTypeFormatter<HttpEntityMobileContainer>
    {
        public HttpEntityMobileContainer GetResponseData(IRestResponse response)
        {
            var entityContainer = HttpContainerExtensions.Deserialize<HttpEntityContainer>(new MemoryStream(response.RawBytes));
            var mobileContainer = new HttpEntityMobileContainer();

            mobileContainer.Data = entityContainer;
            mobileContainer.Notification = Notification.Success();
            mobileContainer.Response = response;

            return mobileContainer;
        }

        public static bool CanRead(IRestResponse response)
        {
            // The comparison is exact, so a content type that carries extra parameters does not
            // match.
            return response.IsSuccess && response.ContentType == "application/vnd.fendezo.entity+json";
        }
    }
}
