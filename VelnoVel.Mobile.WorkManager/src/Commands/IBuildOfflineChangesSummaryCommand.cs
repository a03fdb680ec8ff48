/*
 * Synchronous command that turns a summary context into a single string.
 */
namespace VelnoVel.Mobile.WorkManager.Commands
{
    public interface IBuildOfflineChangesSummaryCommand
    {
        string Execute(BuildOfflineChangesSummaryCommandContext context);
    }
}
