using System.Threading.Tasks;
using VelnoVel.Mobile.WorkManager.Services.Formatters;
using RestSharp.Portable;

namespace VelnoVel.Core.Net.Http.Formatting
{
    /// <summary>
    /// Reads the mobile UI profile; beside its container and formatter, which the network plugin cannot see.
    /// </summary>
    public static class MobileProfileRestClientExtensions
    {
        public static async Task<SyncMobileProfileHttpContainer> GetMobileProfile(this IRestClient client, IRestRequest request)
        {
            var response = await client.Execute(request);
            if (HttpMobileProfileContainerMediaTypeFormatter.CanRead(response))
            {
                return new HttpMobileProfileContainerMediaTypeFormatter().GetResponseData(response);
            }
            // As the formatter does for a failed reply: the status description is the failure.
            return response.IsSuccess
                ? SyncMobileProfileHttpContainer.UnknownContentType(request, response)
                : new SyncMobileProfileHttpContainer { Response = response, Notification = Notification.Failure(response.StatusDescription) };
        }
    }
}
