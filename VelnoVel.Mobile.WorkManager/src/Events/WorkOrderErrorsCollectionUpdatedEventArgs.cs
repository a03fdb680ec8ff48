/*
 * Collection update args for work order errors that add a separate list of deleted errors. The
 * base update-from-server flag is always passed as false.
 */
using System.Collections.Generic;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class WorkOrderErrorsCollectionUpdatedEventArgs: CollectionUpdatedEventArgs<WorkOrderError>
    {
        public WorkOrderErrorsCollectionUpdatedEventArgs(IList<WorkOrderError> records, IList<WorkOrderError> deletedErrors) : base(records, false)
        {
            DeletedRecords = deletedErrors;
        }

        public IList<WorkOrderError> DeletedRecords { get; }
    }
}
