using System.Globalization;
using VelnoVel.Core;
using VelnoVel.Core.Net.Http.Formatting;
using VelnoVel.Mobile.Core;
using RestSharp.Portable;

namespace VelnoVel.Mobile.Plugins.Network.Http
{
    /// <summary>
    /// A REST call the server answered with a failure: the reply and what the server (or the client reading the
    /// reply) had to say about it.
    /// </summary>
    public class MxpRestResponseException : MxpException
    {
        public MxpRestResponseException(IRestRequest request, IRestResponse response, Notification notification)
            : base(string.Format(CultureInfo.InvariantCulture, "{0} {1} failed ({2}): {3}", request?.Method, request?.Resource,
                (int?)response?.StatusCode, notification))
        {
            Request = request;
            Response = response;
            Notification = notification;
        }

        public MxpRestResponseException(IRestRequest request, HttpEntityCollectionMobileContainer container)
            : this(request, container.Response, container.Notification)
        {
        }

        public IRestRequest Request { get; }

        public IRestResponse Response { get; }

        public Notification Notification { get; }
    }
}
