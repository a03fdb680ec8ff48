namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Undoes the offline changes of a work order.
    /// </summary>
    public interface IUndoOfflineChangesCommand : IApplicationCommand<UndoOfflineChangesCommandContext, ApplicationCommandResult>
    {
    }
}
