namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Saves a server connection, signing in first when asked.
    /// </summary>
    public interface ISaveUserProfileConnectionCommand : IApplicationCommand<SaveUserProfileCommandContext, ApplicationCommandResult>
    {
    }
}
