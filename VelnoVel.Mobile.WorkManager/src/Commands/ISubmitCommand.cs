namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Moves a work order to Completed and submits it.
    /// </summary>
    public interface ISubmitCommand : IApplicationCommand<SubmitCommandContext, SubmitCommandResult>
    {
    }
}
