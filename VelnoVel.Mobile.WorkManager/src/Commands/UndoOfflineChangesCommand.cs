/*
 * Undoes every locally logged offline change for one work order, as long as no sync is running.
 * The change log is split by which ids each record carries. The groups are undone child-first:
 * labour, spares, tasks, documents, downtime, then the work order itself. After that, a work order
 * created offline has its base record deleted. Results from each store call build up in one
 * Notification, and the first invalid result stops all later work. The work order, task and spares
 * caches are then cleared, dropping entries built before the undo.
 */
using System.Linq;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Core.Logging;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Cache;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.Sync;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    public class UndoOfflineChangesCommand : IUndoOfflineChangesCommand
    {
        private readonly IOfflineStore _offlineStore;
        private readonly ISyncMonitor _syncMonitor;
        private readonly IOfflineCache _offlineCache;

        public UndoOfflineChangesCommand(IOfflineStore offlineStore, ISyncMonitor syncMonitor, IOfflineCache offlineCache)
        {
            _offlineStore = offlineStore;
            _syncMonitor = syncMonitor;
            _offlineCache = offlineCache;
        }

        /// <summary>
        /// Returns a new result carrying the notification items from the undo; the context is first
        /// passed to Check.ArgumentNotNull.
        /// </summary>
        public async Task<ApplicationCommandResult> ExecuteAsync(UndoOfflineChangesCommandContext context)
        {
            Check.ArgumentNotNull(context);

            var result = new ApplicationCommandResult();

            result.Notification.AddRange(
                await UndoWorkOrderOfflineChanges(context.UserProfileConnectionId, context.WorkOrderId));

            return result;
        }

        private async Task<Notification> UndoWorkOrderOfflineChanges(int userProfileConnectionId, int workOrderId)
        {
            // The whole undo, including cache clearing, runs inside a Measure scope labelled with
            // both ids.
            using (new Measure(
                $"Undoing work order offline changes: UserProfileConnectionId={userProfileConnectionId} WorkOrderId={workOrderId}"))
            {
                var results = new Notification();

                // While a sync is running nothing is undone, no message is added and the caches
                // are left as they are, so the caller gets an empty notification back.
                if (_syncMonitor.IsSyncing == false)
                {
                    var changes = await _offlineStore.ChangeLog.FetchWorkOrderChangeLogAsync(workOrderId);

                    // With no logged changes an information item is added, and the caches below
                    // are still cleared.
                    if (changes == null || changes.Any() == false)
                    {
                        results.Add(new NotificationItem(AppResources.NoOfflineChanges, SeverityType.Information));
                    }
                    else
                    {
                        // Order deletes so that things are undone in the right order.
                        var workOrderChanges = changes.Where(x =>
                            x.TaskId == null && x.TaskLabourId == null && x.TaskSpareId == null &&
                            x.DocumentId == null && x.WorkOrderDowntimeId == null).ToList();
                        // A change counts as a task change only when TaskId is its sole id. The
                        // four lists below each match on one id, so a record carrying two of those
                        // ids would be passed to both undo groups.
                        var taskChanges = changes.Where(x =>
                            x.TaskId != null && x.TaskLabourId == null && x.TaskSpareId == null &&
                            x.DocumentId == null && x.WorkOrderDowntimeId == null).ToList();
                        var sparesChanges = changes.Where(x => x.TaskSpareId != null).ToList();
                        var labourChanges = changes.Where(x => x.TaskLabourId != null).ToList();
                        var documentChanges = changes.Where(x => x.DocumentId != null).ToList();
                        var downtimeChanges = changes.Where(x => x.WorkOrderDowntimeId != null).ToList();

                        // Labour goes first. If any call leaves the notification invalid the loop
                        // stops, and because every later group is guarded by IsValid, nothing
                        // further is undone.
                        foreach (var labourChange in labourChanges)
                        {
                            results.AddRange(
                                await _offlineStore.WorkTaskLabour.UndoOfflineWorkTaskLabourChangesAsync(
                                    userProfileConnectionId, labourChange));

                            if (results.IsValid() == false)
                            {
                                break;
                            }
                        }

                        // Example: with two labour changes where the second fails, results are
                        // invalid. Spares, tasks, documents, downtime, work order changes and the
                        // base record deletion are then all skipped, while the caches are still
                        // cleared.
                        if (results.IsValid())
                        {
                            foreach (var sparesChange in sparesChanges)
                            {
                                results.AddRange(
                                    await _offlineStore.WorkTaskSpares.UndoOfflineWorkTaskSparesChangesAsync(
                                        userProfileConnectionId, sparesChange));

                                if (results.IsValid() == false)
                                {
                                    break;
                                }
                            }
                        }

                        if (results.IsValid())
                        {
                            foreach (var taskChange in taskChanges)
                            {
                                results.AddRange(await _offlineStore.WorkTasks.UndoOfflineTaskChangesAsync(
                                    userProfileConnectionId, taskChange));

                                if (results.IsValid() == false)
                                {
                                    break;
                                }
                            }
                        }

                        if (results.IsValid())
                        {
                            foreach (var documentChange in documentChanges)
                            {
                                // Document undo takes only the change record, unlike the other
                                // groups, which also receive the user profile connection id.
                                results.AddRange(await _offlineStore.Documents.UndoOfflineWorkOrderDocumentChangesAsync(
                                    documentChange));

                                if (results.IsValid() == false)
                                {
                                    break;
                                }
                            }
                        }

                        if (results.IsValid())
                        {
                            foreach (var downtimeChange in downtimeChanges)
                            {
                                results.AddRange(
                                    await _offlineStore.WorkOrderDowntimes.UndoOfflineWorkOrderDowntimeChangesAsync(
                                        userProfileConnectionId, downtimeChange));

                                if (results.IsValid() == false)
                                {
                                    break;
                                }
                            }
                        }

                        if (results.IsValid())
                        {
                            foreach (var workOrderChange in workOrderChanges)
                            {
                                results.AddRange(await _offlineStore.WorkOrders.UndoOfflineWorkOrderChangesAsync(
                                    userProfileConnectionId, workOrderChange));

                                if (results.IsValid() == false)
                                {
                                    break;
                                }
                            }
                        }

                        // If the work order was created offline, remove it.
                        if (results.IsValid())
                        {
                            // The base record is deleted only when every group succeeded and a
                            // work-order-level change was a Create.
                            if (workOrderChanges.Any(x => x.Change == ChangeType.Create))
                            {
                                results.AddRange(
                                    await _offlineStore.WorkOrders.DeleteWorkOrderBaseRecordAsync(workOrderId));
                            }
                        }
                    }

                    // Clearing happens whether the undo succeeded, failed part way or found no
                    // changes. It empties all three caches, not just this work order's entries.
                    _offlineCache.WorkOrders.Clear();
                    _offlineCache.WorkTasks.Clear();
                    _offlineCache.Spares.Clear();
                }

                return results;
            }
        }
    }
}
