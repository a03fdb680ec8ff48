/*
 * Immutable input to the undo command: the work order whose offline changes are undone and the
 * user profile connection handed to the store calls.
 */
namespace VelnoVel.Mobile.WorkManager.Commands
{
    public class UndoOfflineChangesCommandContext
    {
        public UndoOfflineChangesCommandContext(int userProfileConnectionId, int workOrderId)
        {
            UserProfileConnectionId = userProfileConnectionId;
            WorkOrderId = workOrderId;
        }

        public int WorkOrderId { get; }

        public int UserProfileConnectionId { get; }
    }
}
