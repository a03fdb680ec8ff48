/*
 * Replays cached offline sync records through the server-downloads sync command, one record per
 * batch. The records cache is first reloaded for the operation's user profile connection, and
 * processing starts only if that reload leaves the notification valid and records exist. Failures
 * and notifications from each record are gathered into one Notification and returned, so a record
 * that reports failures does not stop the records after it.
 */
namespace VelnoVel.Mobile.WorkManager.Commands
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Cache;
    using Core;
    using Models;
    using VelnoVel.Core;
    using VelnoVel.Core.Net.Http.Formatting;
    using Sync;

    public class ProcessOfflineSyncRecordsCommandContext
    {
        public ProcessOfflineSyncRecordsCommandContext(IOperationContext<WorkManagerContext> operation)
        {
            Operation = operation;
        }
        public IOperationContext<WorkManagerContext> Operation { get; }
    }

    public class ProcessOfflineSyncRecordsCommand :
        IProcessOfflineSyncRecordsCommand
    {
        private readonly ISyncServerDownloadsCommand _syncServerDownloadsCommand;
        private readonly ISyncRecordsCache _syncRecordsCache;

        public ProcessOfflineSyncRecordsCommand(ISyncServerDownloadsCommand syncServerDownloadsCommand, ISyncRecordsCache syncRecordsCache)
        {
            _syncServerDownloadsCommand = syncServerDownloadsCommand;
            _syncRecordsCache = syncRecordsCache;
        }

        public async Task<ApplicationCommandResult> ExecuteAsync(ProcessOfflineSyncRecordsCommandContext context)
        {
            // reload the SyncRecordsCache
            var notification = new Notification();
            await _syncRecordsCache.ReloadAsync(
                context.Operation.Data.UserProfileConnectionId, notification);
            
            
            if (notification.IsValid() && _syncRecordsCache.Records.Count > 0)
            {
                // convert and process an individual record at a time.
                foreach (var syncRecord in _syncRecordsCache.Records)
                {
                    var syncResult = new SyncResult();
                    // Each record gets its own SyncResult and batch, so its failures are collected
                    // separately before being merged.
                    var syncBatch = CreateSyncBatchForOneRecord(syncRecord);

                    // ok, we need to process the input, to get this record out of the system
                    var result = await _syncServerDownloadsCommand.ExecuteAsync(
                        new SyncServerDownloadsContext(syncBatch, syncResult,
                            context.Operation));

                    // Both the per-record sync failures and the command's own notification are
                    // merged into the single returned notification.
                    notification.AddRange(syncResult.Failures);
                    notification.AddRange(result.Notification);
                }
            }

            return new ApplicationCommandResult(notification);
        }

        /// <summary>
        /// Wraps the single change held in record.Content in a new batch container whose Changes
        /// list has exactly one item, then wraps that container in a SyncBatch.
        /// </summary>
        private SyncBatch CreateSyncBatchForOneRecord(SyncRecord record)
        {
            var tmp = new HttpSyncEntityBatchContainer();
            tmp.Changes = new List<HttpSyncEntityBatchChangeContainer>();
            tmp.Changes.Add(record.Content);

            return new SyncBatch(tmp);
        }
    }
}
