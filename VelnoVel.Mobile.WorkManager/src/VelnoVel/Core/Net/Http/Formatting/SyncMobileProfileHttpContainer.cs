/*
 * Holds the result of a mobile profile sync HTTP call: the profile data, a notification and the
 * raw REST response. A factory builds a failed result for an unrecognised content type. Validity
 * and the failure text depend on both the response and the notification.
 */
using VelnoVel.CoreXp.Http.Shared.Formatting;
using RestSharp.Portable;
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace VelnoVel.Core.Net.Http.Formatting
{
    public class SyncMobileProfileHttpContainer
    {
        public MobileProfileHttpContainer Data { get; set; }
        public Notification Notification { get; set; }
        public IRestResponse Response { get; set; }

        public static SyncMobileProfileHttpContainer UnknownContentType(IRestRequest request, IRestResponse response)
        {
            var appHttpContainer = new SyncMobileProfileHttpContainer()
            {
                Data = null,
                Response = response,
                Notification = Notification.Failure(String.Format(CultureInfo.InvariantCulture, "Unkown content type '{0}' for Sync Entity Batch GET: {1}", response.ContentType, request.Resource))
            };

            return appHttpContainer;
        }

        public string GetFailureMessage()
        {
            // When the notification shows no failure, the response's status description is
            // returned as the message instead.
            if(Notification.IsValid())
            {
                return Response.StatusDescription;
            }

            return Notification.ToString();
        }

        public bool IsValid()
        {
            // Requires a response, a successful status and a valid notification.
            return Response != null && Response.IsSuccess && Notification.IsValid();
        }
    }
}
