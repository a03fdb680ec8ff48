/*
 * Handles work order sync conflicts with separate methods for deletes and updates; each runs on a
 * database connection supplied by the caller and returns a Notification.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Plugins.Storage;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    public interface ISyncRecordConflictHandler
    {
        Notification ForDelete(IDbConnection connection, WorkOrderConflictContext context);
        Notification ForUpdate(IDbConnection connection, WorkOrderConflictContext context);
    }
}
