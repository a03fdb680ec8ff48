namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Checks a work order and goes on to sign-off or submits it.
    /// </summary>
    public interface ISubmitOrSignOffNavigationCommand : IApplicationCommand<SubmitOrSignOffWorkOrderContext, ApplicationCommandResult>
    {
    }
}
