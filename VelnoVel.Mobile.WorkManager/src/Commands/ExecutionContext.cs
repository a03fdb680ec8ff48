/*
 * Carries per-run state for a save-downloads command of type T: insert and update lists that start
 * empty and cannot be replaced, opaque mobile data, and the server records and connection id set
 * later.
 */
namespace VelnoVel.Mobile.WorkManager.Commands
{
    using System.Collections.Generic;

    public class ExecutionContext<T>
    {
        public ExecutionContext(DataToPersist<T> dataToPersist, object mobileData)
        {
            DataToPersist = dataToPersist;
            MobileData = mobileData;
        }

        public DataToPersist<T> DataToPersist { get; }
        public object MobileData { get; }

        public List<T> ServerRecords { get; set; }

        public int UserProfileConnectionId { get; set; }
    }

    public class DataToPersist<T>
    {
        public List<T> MasterInserts { get; } = new List<T>();

        public List<T> MasterUpdates { get; } = new List<T>();
    }
}
