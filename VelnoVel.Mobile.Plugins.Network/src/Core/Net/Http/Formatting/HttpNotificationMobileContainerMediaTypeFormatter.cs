/*
 * Builds an HttpNotificationMobileContainer from a notification-typed body. No Notification is
 * assigned here, because the container derives its validity from the deserialized Data.
 */
using VelnoVel.Core;
using VelnoVel.Core.Net.Http.Formatting;
using RestSharp.Portable;
using System.IO;

namespace VelnoVel.Core.Net.Http.Formatting
{
    public class HttpNotificationMobileContainerMediaTypeFormatter : IMediaTypeFormatter<HttpNotificationMobileContainer>
    {
        public HttpNotificationMobileContainer GetResponseData(IRestResponse response)
        {
            var notificationContainer = HttpContainerExtensions.Deserialize<HttpNotificationContainer>(new MemoryStream(response.RawBytes));
            var mobileContainer = new HttpNotificationMobileContainer();

            mobileContainer.Data = notificationContainer;
            mobileContainer.Response = response;

            return mobileContainer;
        }

        public static bool CanRead(IRestResponse response)
        {
            // Status is not checked, so error responses carrying a notification body are read too.
            return response.ContentType == "application/vnd.fendezo.notification+json";
        }
    }
}
