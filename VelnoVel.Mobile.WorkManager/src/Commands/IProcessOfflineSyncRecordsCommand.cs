namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Replays the sync records kept while offline.
    /// </summary>
    public interface IProcessOfflineSyncRecordsCommand : IApplicationCommand<ProcessOfflineSyncRecordsCommandContext, ApplicationCommandResult>
    {
    }
}
