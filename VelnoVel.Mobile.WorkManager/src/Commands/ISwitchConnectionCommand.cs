namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Makes another user profile connection the active one.
    /// </summary>
    public interface ISwitchConnectionCommand : IApplicationCommand<SwitchConnectionCommandContext, SwitchConnectionCommandResult>
    {
    }
}
