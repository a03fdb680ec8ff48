/*
 * Holds the result of an entity-collection request: the deserialized payload, a Notification that
 * records success or failure, and the raw RestSharp response. The formatter fills all three when
 * it can read the body, and UnknownContentType builds the failure case with null Data. IsValid and
 * GetFailureMessage both read Notification, so it must be set before either is called.
 */
using VelnoVel.Core;
using VelnoVel.Core.Net.Http.Formatting;
using RestSharp.Portable;
using System;

namespace VelnoVel.Core.Net.Http.Formatting
{
    public class HttpEntityCollectionMobileContainer
    {
        public HttpEntityCollectionContainer Data { get; set; }

        public Notification Notification { get; set; }

        public IRestResponse Response { get; set; }


        public static HttpEntityCollectionMobileContainer UnknownContentType(IRestRequest request, IRestResponse response)
        {
            var container = new HttpEntityCollectionMobileContainer();

            container.Data = null;
            container.Response = response;
            container.Notification = Notification.Failure(
                String.Format(System.Globalization.CultureInfo.InvariantCulture, "Unkown content type '{0}' for EntityCollection GET: {1}",
                response.ContentType, request.Resource)
            );

            return container;
        }

        public string GetFailureMessage()
        {
            // A valid notification means the failure came from the HTTP layer, so the response's
            // status description is returned instead.
            if (Notification.IsValid())
            {
                return Response.StatusDescription;
            }

            return Notification.ToString();
        }

        public bool IsValid()
        {
            // All three must hold: a response exists, its status succeeded, and the notification
            // is valid.
            return Response != null && Response.IsSuccess && Notification.IsValid();
        }
    }
}
