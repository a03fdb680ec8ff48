/*
 * Wraps two authenticated REST calls about an auto-login token: one reads the token and one asks
 * the server to generate a new one. Both look up their endpoint through the hypermedia service
 * from the context's server URL and connection name. Each builds a request and sends it through an
 * auth REST client made for that call alone. Exceptions are not rethrown; they go to the context's
 * handler together with a results notification.
 */
using System;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Core.Net.Http;
using VelnoVel.Core.Net.Http.Formatting;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Plugins.Auth;
using VelnoVel.Mobile.Plugins.Auth.Resources;
using VelnoVel.Mobile.Plugins.Network.Http;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.WebApi;

namespace VelnoVel.Mobile.WorkManager.Services
{
    public class IdentityService : IIdentityService
    {
        #region variables

        private readonly IAppHypermedia _hypermedia;
        private readonly IWebApiFactory _webApi;

        #endregion
        #region constructors

        /// <summary>
        /// Both dependencies are checked for null before being stored.
        /// </summary>
        public IdentityService(IWebApiFactory webApi, IAppHypermedia hypermedia)
        {
            Check.ArgumentNotNull(webApi, nameof(webApi));
            Check.ArgumentNotNull(hypermedia, nameof(hypermedia));

            _webApi = webApi;
            _hypermedia = hypermedia;
        }

        #endregion
        #region methods

        public async Task<IdentityAutoLoginTokenGetOutput> FetchAutoLoginTokenAsync(
            IOperationContext<WorkManagerContext> context, Notification results)
        {
            // Keeps its default value if the call throws, so callers must read results to tell a
            // failure from a real token.
            var output = default(IdentityAutoLoginTokenGetOutput);

            try
            {
                // A new client is made for each call and disposed when the using block ends.
                using (var restClient = _webApi.CreateAuthRestClient(context.AsAuthOperation()))
                {
                    var request = RequestBuilder.CreateFor(
                        await _hypermedia.GetAutoLoginTokenLink(context.Data.ServerUrl, context.Data.ServerConnectionName));

                    // The request is cast to the concrete RestSharp.Portable type the client
                    // takes, and only the response's Item is kept.
                    output = (await restClient.GetItem<IdentityAutoLoginTokenGetOutput>((RestSharp.Portable.RestRequest)request)).Item;
                }
            }
            catch (Exception ex)
            {
                // The failure goes into the caller's notification, tagged with the service and
                // method name.
                context.HandleOperationException($"{nameof(IdentityService)}: {nameof(FetchAutoLoginTokenAsync)}", ex, results);
            }

            return output;
        }
        public async Task<Notification> GenerateAutoLoginTokenAsync(IOperationContext<WorkManagerContext> context)
        {
            // Unlike the fetch, this method makes and returns its own notification.
            var results = new Notification();

            try
            {
                using (var restClient = _webApi.CreateAuthRestClient(context.AsAuthOperation()))
                {
                    var request = RequestBuilder.CreateFor(
                        await _hypermedia.GenerateAutoLoginTokenAction(context.Data.ServerUrl, context.Data.ServerConnectionName));

                    var output = await restClient.Post((RestSharp.Portable.RestRequest)request);
                    // A completed call that returns a non-success response adds a failure message
                    // instead of throwing, and its body is never read.
                    if (!output.Response.IsSuccess)
                        results.AddRange(Notification.Failure(AppResources.MessageFetchIdentityFailed));
                }
            }
            catch (Exception ex)
            {
                context.HandleOperationException($"{nameof(IdentityService)}: {nameof(GenerateAutoLoginTokenAsync)}", ex, results);
            }

            return results;
        }

        #endregion
    }
}
