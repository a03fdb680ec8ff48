/*
 * Synchronous command that takes a save-state context and returns its own result type rather than
 * a plain flag.
 */
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    public interface ISaveWorkManagerStateCommand
    {
        SaveWorkManagerStateCommandResult Execute(SaveWorkManagerStateContext context);
    }
}
