/*
 * Turns a successful response with one of two vendor media types into an
 * HttpEntityCollectionMobileContainer. A caller checks CanRead first; GetResponseData then
 * deserializes RawBytes and stamps the result with a success notification.
 */
using VelnoVel.Core;
using VelnoVel.Core.Net.Http.Formatting;
using RestSharp.Portable;
using System.IO;

namespace VelnoVel.Core.Net.Http.Formatting
{
    public class HttpEntityCollectionMobileContainerMediaTypeFormatter : IMediaTypeFormatter<HttpEntityCollectionMobileContainer>
    {
        public HttpEntityCollectionMobileContainer GetResponseData(IRestResponse response)
        {
            var entityCollectionContainer = HttpContainerExtensions.Deserialize<HttpEntityCollectionContainer>(new MemoryStream(response.RawBytes));
            var mobileContainer = new HttpEntityCollectionMobileContainer();

            mobileContainer.Data = entityCollectionContainer;
            mobileContainer.Notification = Notification.Success();
            mobileContainer.Response = response;

            return mobileContainer;
        }

        public static bool CanRead(IRestResponse response)
        {
            // The menu media type is accepted here as well as the entity-collection type. A
            // non-success status fails even when the type matches.
            return response.IsSuccess && (response.ContentType == "application/vnd.fendezo.entitycollection+json" ||
                                          response.ContentType == "application/vnd.fendezo.menu+json");
        }
    }
}
