/*
 * Fetches a single asset component's details from the online feedback service, but only when the
 * network check reports a connection. The id and operation context come in through
 * AssetComponentInfoCommandContext, and the component plus any errors go back in
 * AssetComponentInfoCommandResult.
 */
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Common;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Services;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    public class AssetComponentInfoCommandContext
    {
        public AssetComponentInfoCommandContext(IOperationContext<WorkManagerContext> operation, long assetComponentId)
        {
            Operation = operation;
            AssetComponentId = assetComponentId;
        }

        public long AssetComponentId { get; }
        public IOperationContext<WorkManagerContext> Operation { get; }
    }

    public class AssetComponentInfoCommandResult : ApplicationCommandResult
    {
        public AssetComponentInfoCommandResult(AssetComponent assetComponent)
        {
            AssetComponent = assetComponent;
        }

        public AssetComponent AssetComponent { get; }
    }

    public class FetchAssetComponentInfoCommand : IFetchAssetComponentInfoCommand
    {
        private readonly IExpressFeedbackService _service;

        public FetchAssetComponentInfoCommand(IExpressFeedbackService service)
        {
            _service = service;
        }

        public async Task<AssetComponentInfoCommandResult> ExecuteAsync(
            AssetComponentInfoCommandContext context)
        {
            var results = new Notification();
            // Stays null when offline, so callers must check AssetComponent for null even when the
            // Notification holds no errors.
            AssetComponent assetComponent = null;
            // Any state other than Connected skips the service call entirely and leaves the
            // Notification empty.
            if (await Mxp.App.NetworkUtilities().CanConnectAsync(
                        context.Operation,
                        showNetworkStateMessages: true) == NetworkState.Connected)
            {
                assetComponent = await _service.GetAssetComponentAsync(
                        context.AssetComponentId,
                        results,
                        context.Operation);
            }

            // The constructor takes only the component, so the errors are attached through the
            // Notification property.
            return new AssetComponentInfoCommandResult(assetComponent) { Notification = results };
        }
    }
}
