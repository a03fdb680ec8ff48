/*
 * Obtains an auto-login token for the current identity and regenerates it when the stored one is
 * not valid. When the network is connected, it fetches the token. If the token's Status string
 * differs from the name of TokenStatus.Valid, it asks the identity service to generate a new one
 * and fetches again. Errors from every call gather in one Notification, which is logged and
 * returned with the last fetched output; that output stays null when offline.
 */
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Common;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Services;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    public class FetchAutoLoginTokenCommand : IFetchAutoLoginTokenCommand
    {
        private readonly IIdentityService _identityService;

        public FetchAutoLoginTokenCommand(IIdentityService identityService)
        {
            _identityService = identityService;
        }

        public async Task<FetchAutoLoginTokenCommandResult> ExecuteAsync(IOperationContext<WorkManagerContext> context)
        {
            var results = new Notification();
            IdentityAutoLoginTokenGetOutput identityAutoLoginTokenGetOutput = null;

            Mxp.Logger.Debug($"{nameof(FetchAutoLoginTokenCommand)}: Generate Auto Login Token - Start");
            if (await Mxp.App.NetworkUtilities()
                    .CanConnectAsync(context, showNetworkStateMessages: true) == NetworkState.Connected)
            {
                identityAutoLoginTokenGetOutput = await _identityService.FetchAutoLoginTokenAsync(context, results);
                if (results.IsValid())
                {
                    // Status is compared with the enum member's name as text, so any other value,
                    // including a null Status, triggers regeneration.
                    if (identityAutoLoginTokenGetOutput.Status != TokenStatus.Valid.ToString())
                    {
                        // Generation returns its own errors, which are merged in; the second fetch
                        // happens only if none were recorded.
                        results.AddRange(await _identityService.GenerateAutoLoginTokenAsync(context).ConfigureAwait(continueOnCapturedContext: false));
                        if (results.IsValid())
                        {
                            identityAutoLoginTokenGetOutput = await _identityService.FetchAutoLoginTokenAsync(context, results);
                        }
                    }
                }

                if (!results.IsValid())
                {
                    // The doubled braces become a literal {0} placeholder, which the logger fills
                    // with the notification text.
                    Mxp.Logger.Error($"{nameof(FetchAutoLoginTokenCommand)}: Generate Auto Login Token - Failed {{0}}", results.ToString());
                }

                Mxp.Logger.Debug($"{nameof(FetchAutoLoginTokenCommand)}: Auto Login Token generated - Done");
            }
            return new FetchAutoLoginTokenCommandResult(identityAutoLoginTokenGetOutput) { Notification = results };
        }
    }

    public class FetchAutoLoginTokenCommandResult : ApplicationCommandResult
    {
        public FetchAutoLoginTokenCommandResult(IdentityAutoLoginTokenGetOutput identityAutoLoginTokenGetOutput)
        {
            IdentityAutoLoginTokenGetOutput = identityAutoLoginTokenGetOutput;
        }

        public IdentityAutoLoginTokenGetOutput IdentityAutoLoginTokenGetOutput { get; }
    }
}
