/*
 * Wraps a notification payload together with its response. This container carries no separate
 * Notification: validity and failure text come from the notification extracted out of Data.
 * UnknownContentType builds that payload from a failure notification, so such a container is never
 * valid.
 */
using VelnoVel.Core;
using VelnoVel.Core.Net.Http.Formatting;
using RestSharp.Portable;
using System;

namespace VelnoVel.Core.Net.Http.Formatting
{
    public class HttpNotificationMobileContainer
    {
        public HttpNotificationContainer Data { get; set; }

        public IRestResponse Response { get; set; }

        public static HttpNotificationMobileContainer UnknownContentType(IRestRequest request, IRestResponse response)
        {
            HttpNotificationContainer container = HttpContainerExtensions.BuildNotificationContainer(Notification.Failure(
                String.Format(System.Globalization.CultureInfo.InvariantCulture, "Unknown content type '{0}' for: {1}", response.ContentType, request.Resource)));

            return new HttpNotificationMobileContainer { Data = container, Response = response };
        }

        public bool IsValid()
        {
            // A null Data counts as valid whenever the HTTP status succeeded. Otherwise the
            // extracted notification must also be valid.
            return Response != null && Response.IsSuccess && (Data == null || Data.Extract().IsValid());
        }

        public string GetFailureMessage()
        {
            // A null Data falls back to the status description, as in IsValid.
            if (Data == null)
            {
                return Response.StatusDescription;
            }

            var notification = Data.Extract();
            // If the notification is valid, the failure lies in the HTTP status, so its
            // description is returned.
            if (notification.IsValid())
            {
                return Response.StatusDescription;
            }

            return notification.ToString();
        }
    }
}
