/*
 * Holds the result of a single-entity request: the deserialized payload, a Notification that
 * records success or failure, and the raw response. The formatter fills all three on a readable
 * body, while UnknownContentType builds a failure with null Data. IsValid and GetFailureMessage
 * both read Notification, so it must be set first.
 */
using VelnoVel.Core;
using VelnoVel.Core.Net.Http.Formatting;
using RestSharp.Portable;
using System;

namespace VelnoVel.Core.Net.Http.Formatting
{
    public class HttpEntityMobileContainer
    {
        public HttpEntityContainer Data { get; set; }

        public Notification Notification { get; set; }

        public IRestResponse Response { get; set; }

        public static HttpEntityMobileContainer UnknownContentType(IRestRequest request, IRestResponse response)
        {
            var container = new HttpEntityMobileContainer();

            container.Data = null;
            container.Response = response;
            container.Notification = Notification.Failure(
                String.Format(System.Globalization.CultureInfo.InvariantCulture, "Unkown content type '{0}' for Entity GET: {1}", response.ContentType, request.Resource));

            return container;
        }

        public bool IsValid()
        {
            return Response != null && Response.IsSuccess && Notification.IsValid();
        }

        public string GetFailureMessage()
        {
            // A valid notification points to an HTTP-level failure, so the response status
            // description is reported instead.
            if (Notification.IsValid())
            {
                return Response.StatusDescription;
            }

            return Notification.ToString();
        }
    }
}
