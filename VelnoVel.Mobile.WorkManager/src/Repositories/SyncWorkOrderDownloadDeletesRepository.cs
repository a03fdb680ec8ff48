/*
 * Removes local work orders that the server reports as deleted. RemoveServerDeletedWorkOrdersAsync
 * looks up the local rows that match the server ids. It deletes the stored documents and rows of
 * matches without offline changes, then passes every match to the work order conflict handler for
 * deletes. All of this runs after a save point is taken, and the save point is released only when
 * every step succeeds. After that, the cached work orders, tasks and spares are dropped and a
 * deleted event is published.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Cache;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelnoVel.Mobile.WorkManager.Events;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public class SyncWorkOrderDownloadDeletesRepository : SyncDownloadsRepositoryBase, ISyncWorkOrderDownloadDeletesRepository
    {
	    /// <summary>
	    /// Holds cached work orders, work tasks and spares; entries are removed only after the
	    /// database steps succeed.
	    /// </summary>
	    private readonly IOfflineCache _cache;
	    private readonly IDocumentsRepository _documentsRepository;
	    private readonly IWorkOrderErrorsRepository _workOrderErrorsRepository;
        private readonly ISyncRecordConflictHandlerForWorkOrder _syncRecordConflictHandler;

		public SyncWorkOrderDownloadDeletesRepository(IDbStore dbStore, IOfflineCache cache, 
            IWorkOrderErrorsRepository workOrderErrorsRepository, IDocumentsRepository documentsRepository, 
            ISyncRecordConflictHandlerForWorkOrder syncRecordConflictHandler)
			: base(dbStore)
		{
		    // Null dependencies are rejected before any field is set, so a bad argument fails
		    // construction rather than a later sync.
		    Check.ArgumentNotNull(cache);
		    Check.ArgumentNotNull(workOrderErrorsRepository);
		    Check.ArgumentNotNull(documentsRepository);
            Check.ArgumentNotNull(syncRecordConflictHandler);

		    _cache = cache;
			_workOrderErrorsRepository = workOrderErrorsRepository;
			_documentsRepository = documentsRepository;
		    _syncRecordConflictHandler = syncRecordConflictHandler;
		}

		public async Task<Notification> RemoveServerDeletedWorkOrdersAsync(IOperationContext<WorkManagerContext> operation, IEnumerable<long> serverIds)
        {
            // Materialized once because the ids are used twice: for the SQL filter here and for
            // cache eviction later.
            var enumeratedServerIds = serverIds.ToList();
            var serverIdsFilter = string.Join(",", enumeratedServerIds);
            // An empty id list yields an empty filter, so nothing is queried and success is
            // returned.
            if (string.IsNullOrEmpty(serverIdsFilter))
            {
                return Notification.Success();
            }

            return await
                RunRepositoryTaskAsync(
                    async connection =>
                    {

                        // Keyed by server id, as the TryGetValue lookup below shows; server ids
                        // with no local row are absent.
                        var deleteData = FetchDeleteData(connection, operation.Data.UserProfileConnectionId, "WorkOrders",
                            "WorkOrderId", serverIdsFilter);

                        // Only rows without offline changes are deleted outright; e.g. server ids
                        // 10 and 11 mapping to mobile ids 5 (clean) and 6 (changed) give
                        // idsToDelete [5].
                        var idsToDelete = deleteData
                            .Where(x => !x.Value.HasOfflineChanges)
                            .Select(x => x.Value.MobileId)
                            .ToList();

						var transaction = connection.SaveTransactionPoint();

                        var results = await DeleteDocumentsAsync(connection, idsToDelete);
						if (results.IsValid())
						{
							DeleteRecords(connection, "WorkOrders", idsToDelete);
							// Every fetched entry, changed or not, goes to the conflict handler
							// with its flag; its messages are added to results, so a conflict
							// failure also prevents the release below.
							HandleDeletesWithOfflineChanges(connection, operation, deleteData, results);
						}

                        if (results.IsValid())
                        {
                            connection.Release(transaction);
							
							// Eviction covers every matched server id, including rows kept because
							// of offline changes, while the event reports only the deleted mobile
							// ids.
							foreach(var serverId in enumeratedServerIds)
                            {
                                SyncDownloadsRepositoryBase.IdsAndChanges idsAndChanges;
                                if(deleteData.TryGetValue(serverId, out idsAndChanges) == false)
                                {
                                    continue;
                                }
                                    
                                _cache.WorkOrders.Remove(_cache.WorkOrders.ResolveKey(idsAndChanges.MobileId));
								_cache.WorkTasks.Remove(_cache.WorkTasks.ResolveKey(idsAndChanges.MobileId));
								_cache.Spares.Remove(SparesCacheKeyFactory.CreateWorkOrderKey(idsAndChanges.MobileId));
                            }

							Mxp.Messenger.Publish(new WorkOrdersDeletedEvent(this, new CollectionUpdatedEventArgs<int>(idsToDelete, true)));
                        }
                        else
                        {
                            // On failure the save point is not released here; the combined
                            // messages are logged and returned to the caller.
                            Mxp.Logger.Error("Sync Work Order Downloads Repository: Delete WorkOrders - Failed\r\n" + results.ToString());
                        }

						return results;
                    }, 
                    "Sync Work Order Downloads Repository: Removing server deleted work orders");
        }

        /// <summary>
        /// Deletes the stored documents of each work order and merges every delete result into one
        /// notification, so any single failure makes the whole result invalid.
        /// </summary>
        private async Task<Notification> DeleteDocumentsAsync(IDbConnection connection, List<int> workOrderIds)
		{
			var notification = new Notification();

			foreach (var workOrderId in workOrderIds)
			{
				var documents = _documentsRepository.FetchWorkOrderDocuments(connection, workOrderId, true);
				foreach (var workOrderDocument in documents)
				{
					var deleteDocumentNotification = new Notification();
					await _documentsRepository.DeleteWorkOrderDocumentFromStoreAsync(connection, workOrderDocument, deleteDocumentNotification);
					notification.AddRange(deleteDocumentNotification);
					// A failed delete records a download-save error and, through break, skips that
					// work order's remaining documents, but later work orders are still processed.
					// E.g. ids [5, 9] with a failure on 5's first document still delete 9's
					// documents and return an invalid result.
					if (!deleteDocumentNotification.IsValid())
					{
						// .Value requires the document to carry a profile connection id; an empty
						// nullable throws here.
						_workOrderErrorsRepository.SaveError(connection, ErrorPathBuilder.ForWorkOrder(workOrderDocument.UserProfileConnectionId.Value, workOrderId),
							ErrorType.DownloadSave, deleteDocumentNotification.ToString());

                        Mxp.Logger.Error("Work Order Repository: Delete WorkOrders - Failed\r\n" + deleteDocumentNotification.ToString());
						break;
                    }
				}
            }

            return notification;
        }

        /// <summary>
        /// Passes the mobile id, offline-change flag and server id of each entry to the delete
        /// conflict handler and appends its messages to the caller's results.
        /// </summary>
        private void HandleDeletesWithOfflineChanges(IDbConnection connection, IOperationContext<WorkManagerContext> operation, 
            Dictionary<long, SyncDownloadsRepositoryBase.IdsAndChanges> deleteData, Notification results)
        {
            foreach (var kvp in deleteData)
            {
                var conflictContext =
                    WorkOrderConflictContext.CreateForWorkOrder(operation.Data.UserProfileConnectionId, kvp.Value.MobileId, kvp.Value.HasOfflineChanges, kvp.Key);
                results.AddRange(_syncRecordConflictHandler.ForDelete(connection, conflictContext));
            }
        }
	}
}
