/*
 * Keeps a SyncBatch, an ISyncResult and an operation context together in one object. The
 * constructor passes each argument through Check.ArgumentNotNull before storing it. The get-only
 * properties then return those same references for the object's lifetime.
 */
using VelnoVel.Core;
using VelnoVel.Core.Net.Http.Formatting;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Sync;


namespace VelnoVel.Mobile.WorkManager.Commands
{
    public class SyncServerDownloadsContext
    {
        #region construction

        public SyncServerDownloadsContext(
            SyncBatch syncBatch, 
            ISyncResult syncResult,
            IOperationContext<WorkManagerContext> operationContext)
        {
            Check.ArgumentNotNull(syncBatch);
            Check.ArgumentNotNull(syncResult);
            Check.ArgumentNotNull(operationContext);

            SyncBatch = syncBatch;
            SyncResult = syncResult;
            OperationContext = operationContext;
        }

        #endregion

        #region properties

        /// <summary>
        /// Get-only, so it can be set only in the constructor.
        /// </summary>
        public IOperationContext<WorkManagerContext> OperationContext { get; }

        public SyncBatch SyncBatch { get; }

        public ISyncResult SyncResult { get; }

        #endregion
    }
}
