using VelnoVel.Mobile.Core;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Fetches the auto sign-in token of the user, generating a new one when needed.
    /// </summary>
    public interface IFetchAutoLoginTokenCommand : IApplicationCommand<IOperationContext<WorkManagerContext>, FetchAutoLoginTokenCommandResult>
    {
    }
}
