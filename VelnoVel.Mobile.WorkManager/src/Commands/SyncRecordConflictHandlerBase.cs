/*
 * Handles sync-record conflicts when a work order is deleted or updated, leaving the cache lookup,
 * resolution and persistence to subclasses. Each entry point finds the cached sync record through
 * ResolveSyncRecordFromCache, then may pass it to ResolveSyncRecord or call PersistSyncRecord with
 * the caller's connection. Problems are gathered in a Notification that is returned rather than
 * thrown. The repositories and cache are set once in the constructor and exposed to subclasses.
 */
namespace VelnoVel.Mobile.WorkManager.Commands
{
    using VelnoVel.Core;
    using Models;
    using Repositories;
    using Cache;
    using VelnoVel.Mobile.Plugins.Storage;

    public abstract class SyncRecordConflictHandlerBase : ISyncRecordConflictHandler
    {
        protected IWorkOrderErrorsRepository ErrorsRepository { get; }

        protected ISyncRecordRepository SyncRecordRepository { get; }

        protected ISyncRecordsCache SyncRecordsCache { get; }

        protected abstract void ResolveSyncRecord(IDbConnection connection, WorkOrderConflictContext context, SyncRecord currentSyncRecord, Notification results);

        protected abstract void PersistSyncRecord(IDbConnection connection, WorkOrderConflictContext context, Notification results);

        protected abstract SyncRecord ResolveSyncRecordFromCache(WorkOrderConflictContext context, SyncRecordChangeType changeType);

        protected SyncRecordConflictHandlerBase(IWorkOrderErrorsRepository errorsRepository, ISyncRecordRepository syncRecordRepository, ISyncRecordsCache syncRecordsCache)
        {
            ErrorsRepository = errorsRepository;
            SyncRecordRepository = syncRecordRepository;
            SyncRecordsCache = syncRecordsCache;
        }
        
        /// <summary>
        /// Adds an item to results only when hasValue is false; the message always mentions delete
        /// conflicts, whichever caller uses it.
        /// </summary>
        protected void AssertIsTrue(bool hasValue, string propertyName, Notification results)
        {
            if (!hasValue)
            {
                results.Add(new NotificationItem($"{GetType().Name}: {propertyName} must be specified in order to handle delete conflicts"));
            }
        }

        public Notification ForDelete(IDbConnection connection, WorkOrderConflictContext context)
        {
            var results = new Notification();

            // Validation failures are only collected and do not stop the method, so the cache
            // lookup and the resolve below still run, but a new entry is persisted only when validation passed.
            AssertIsTrue(context.HasOfflineChanges.HasValue, nameof(context.HasOfflineChanges), results);

            if (!context.ServerId.HasValue)
            {
                results.Add(new NotificationItem($"{GetType().Name}: ServerId must be specified in order to handle delete conflicts"));
            }

            var currentSyncRecord = ResolveSyncRecordFromCache(context, SyncRecordChangeType.Delete);

            var hasMatchingSyncRecord = currentSyncRecord != null;

            // A null HasOfflineChanges fails both this check and the persist check, so nothing is
            // resolved or persisted. For example, a cached record with HasOfflineChanges false is
            // resolved, while the same record with true is left untouched.
            if (hasMatchingSyncRecord && context.HasOfflineChanges == false)
            {
                ResolveSyncRecord(connection, context, currentSyncRecord, results);
            }

            // This branch and the resolve branch need opposite values of hasMatchingSyncRecord, so
            // at most one of them runs per call.
            if (results.IsValid() && !hasMatchingSyncRecord && context.HasOfflineChanges == true)
            {
                PersistSyncRecord(connection, context, results);
            }

            return results;
        }

        public Notification ForUpdate(IDbConnection connection, WorkOrderConflictContext context)
        {
            var results = new Notification();

            // Unlike ForDelete, nothing is validated here, and the lookup uses the Delete change
            // type.
            var currentSyncRecord = ResolveSyncRecordFromCache(context, SyncRecordChangeType.Delete);

            // Whenever a cached record is found, it is resolved, whatever HasOfflineChanges holds,
            // and no new record is ever persisted here.
            if (results.IsValid() && currentSyncRecord != null)
            {
                ResolveSyncRecord(connection, context, currentSyncRecord, results);
            }

            return results;
        }
    }
}
