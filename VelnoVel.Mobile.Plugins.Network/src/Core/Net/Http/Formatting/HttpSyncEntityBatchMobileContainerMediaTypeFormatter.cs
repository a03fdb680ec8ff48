/*
 * Converts a successful sync-entity-batch response into an HttpSyncEntityBatchMobileContainer. It
 * deserializes RawBytes and marks the result with a success notification.
 */
using VelnoVel.Core;
using VelnoVel.Core.Net.Http.Formatting;
using RestSharp.Portable;
using System.IO;


namespace VelnoVel.Core.Net.Http.Formatting
{
    public class HttpSyncEntityBatchMobileContainerMediaTypeFormatter : IMediaTypeFormatter<HttpSyncEntityBatchMobileContainer>
    {
        public HttpSyncEntityBatchMobileContainer GetResponseData(IRestResponse response)
        {
            var syncEntityBatchContainer = HttpContainerExtensions.Deserialize<HttpSyncEntityBatchContainer>(new MemoryStream(response.RawBytes));
            var mobileContainer = new HttpSyncEntityBatchMobileContainer();

            mobileContainer.Data = syncEntityBatchContainer;
            mobileContainer.Notification = Notification.Success();
            mobileContainer.Response = response;

            return mobileContainer;
        }

        public static bool CanRead(IRestResponse response)
        {
            // The menu media type is also accepted, the same as in the entity-collection
            // formatter, so one response can satisfy both.
            return response.IsSuccess && (response.ContentType == "application/vnd.fendezo.syncentitybatch+json" ||
                                          response.ContentType == "application/vnd.fendezo.menu+json");

        }
    }
}
