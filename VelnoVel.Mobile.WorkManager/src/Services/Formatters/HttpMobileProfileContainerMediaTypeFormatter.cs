/*
 * Turns a REST response carrying a mobile profile into a sync container. The raw body is
 * deserialized as a mobile profile container and wrapped with a success or failure notification
 * plus the response itself. CanRead lets callers check the content type first.
 */
using System.IO;
using System.Net.Http;
using VelnoVel.Core;
using VelnoVel.Core.Net.Http.Formatting;
using VelnoVel.CoreXp.Http.Shared.Formatting;
using RestSharp.Portable;

namespace VelnoVel.Mobile.WorkManager.Services.Formatters
{
    public class HttpMobileProfileContainerMediaTypeFormatter: IMediaTypeFormatter<SyncMobileProfileHttpContainer>
    {
        public SyncMobileProfileHttpContainer GetResponseData(IRestResponse response)
        {
            // The body is deserialized before the success check, so an unsuccessful response still
            // has its bytes parsed into Data.
            var formattedData = HttpContainerExtensions.Deserialize<MobileProfileHttpContainer>(new MemoryStream(response.RawBytes));
            var container = new SyncMobileProfileHttpContainer {Data = formattedData, Notification = Notification.Success()};

            // The notification starts as success and is replaced only on failure, using the HTTP
            // status description as its message.
            if (!response.IsSuccess)
                container.Notification = Notification.Failure(response.StatusDescription);

            container.Response = response;

            return container;
        }

        public static bool CanRead(IRestResponse response)
        {
            // Plain string equality is ordinal and case-sensitive, so a content type with extra
            // parameters, such as a charset, does not match.
            return response.ContentType == "application/vnd.fendezo.mobileprofile+json";
        }
    }
}
