/*
 * Holds the result of a sync entity batch request: the deserialized batch, a Notification, and the
 * raw response. The formatter sets a success notification, while UnknownContentType sets a failure
 * and leaves Data null. GetFailureMessage, GetWarnings and IsValid all read Notification, so it
 * must not be null when they run.
 */
using VelnoVel.Core;
using VelnoVel.Core.Net.Http.Formatting;
using RestSharp.Portable;
using System;

namespace VelnoVel.Core.Net.Http.Formatting
{
    public class HttpSyncEntityBatchMobileContainer
    {
        public HttpSyncEntityBatchContainer Data { get; set; }

        public Notification Notification { get; set; }

        public IRestResponse Response { get; set; }


        public static HttpSyncEntityBatchMobileContainer UnknownContentType(IRestRequest request, IRestResponse response)
        {
            var container = new HttpSyncEntityBatchMobileContainer();

            container.Data = null;
            container.Response = response;
            container.Notification = Notification.Failure(
                String.Format(System.Globalization.CultureInfo.InvariantCulture, "Unkown content type '{0}' for Sync Entity Batch GET: {1}",
                response.ContentType, request.Resource)
            );

            return container;
        }

        public string GetFailureMessage()
        {
            // A valid notification means the HTTP status caused the failure, so its description is
            // returned.
            if (Notification.IsValid())
            {
                return Response.StatusDescription;
            }

            return Notification.ToString();
        }

        public Notification GetWarnings()
        {
			// Collects only the warnings into a new Notification, which the caller receives apart
			// from the container's own.
			var warning = new Notification();
            warning.AddRange(Notification.Warnings());

			return warning;
        }

        public bool IsValid()
        {
            // Requires a response, a successful status, and a valid notification.
            return Response != null && Response.IsSuccess && Notification.IsValid();
        }
    }
}
