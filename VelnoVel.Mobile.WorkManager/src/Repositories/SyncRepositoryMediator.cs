/*
 * Builds per-work-order sync packages from the local change log and settles each uploaded change
 * afterwards. FetchWorkOrderSyncPackagesAsync groups pending change log entries by work order and
 * loads only the related data each package needs. ConfirmUploadAsync removes a change log entry
 * and lets the repository that owns the changed record reconcile it, keeping or undoing both under
 * one transaction point. FailUploadAsync leaves the entry in place and records an upload error
 * against the matching error path. The injected repositories do the storage work, and most of them
 * receive the connection supplied by RunRepositoryTaskAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelnoVel.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Sync;
using VelnoVel.Mobile.Plugins.Storage;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    /// <summary>
    /// Sends each sync operation to the repository that owns the affected record, chosen by the
    /// change type of a change log entry.
    /// </summary>
    public class SyncRepositoryMediator :
        RepositoryBase,
        ISyncRepositoryMediator
    {
        private readonly IChangeLogRepository _changeLogRepository;
        private readonly IDocumentsRepository _documentsRepository;
        private readonly IWorkOrderDowntimesRepository _workOrderDowntimesRepository;
        private readonly IWorkOrderErrorsRepository _workOrderErrorsRepository;
        private readonly IWorkOrderRepository _workOrderRepository;
        private readonly IWorkTaskLabourRepository _workTaskLabourRepository;
        private readonly IWorkTasksRepository _workTaskRepository;
        private readonly IWorkTaskSparesRepository _workTaskSparesRepository;

        /// <summary>
        /// The store goes to the base class; the repositories are only stored for use by the three
        /// sync methods.
        /// </summary>
        public SyncRepositoryMediator(
            IDbStore dbStore,
            IWorkOrderRepository workOrderRepository,
            IDocumentsRepository documentsRepository,
            IWorkOrderErrorsRepository workOrderErrorsRepository,
            IChangeLogRepository changeLogRepository,
            IWorkTaskLabourRepository workTaskLabourRepository,
            IWorkTasksRepository workTaskRepository,
            IWorkTaskSparesRepository workTaskSparesRepository,
            IWorkOrderDowntimesRepository workOrderDowntimesRepository)
            : base(dbStore)
        {
            _documentsRepository = documentsRepository;
            _workOrderRepository = workOrderRepository;
            _workOrderErrorsRepository = workOrderErrorsRepository;
            _changeLogRepository = changeLogRepository;
            _workTaskLabourRepository = workTaskLabourRepository;
            _workTaskRepository = workTaskRepository;
            _workTaskSparesRepository = workTaskSparesRepository;
            _workOrderDowntimesRepository = workOrderDowntimesRepository;
        }

        /// <summary>
        /// Confirms one uploaded change by deleting its change log entry and confirming the local
        /// records it covered. Returns the merged notifications from the repository calls. The
        /// entry deletion and record updates are kept only when those notifications are valid.
        /// </summary>
        public async Task<Notification> ConfirmUploadAsync(
        int userProfileConnectionId,
        WorkOrderChangeLogEntry entry,
        WorkOrderSyncPackage syncPackage,
        bool removeWorkOrder)
        {
            // Both arguments are checked before the description is built, because the description
            // reads entry.WorkOrderId and entry.Change.
            Check.ArgumentNotNull(entry);
            Check.ArgumentNotNull(syncPackage);

            string operationDescription = $"Sync Manager Repository: Confirm Upload: UserProfileConnectionId={userProfileConnectionId} WorkOrderId={entry.WorkOrderId} EntryChange={entry.Change}";

            return await RunRepositoryTaskAsync(async connection =>
            {
                // The transaction point is taken before the deletion, so a rollback can undo the
                // entry removal together with any partial record updates.
                var transaction = connection.SaveTransactionPoint();

                //this deletion will be rolled back if anything fails
                _changeLogRepository.DeleteWorkOrderChangeLogEntry(connection, entry);

                var results = new Notification();

                switch (entry.Change)
                {
                    // Work order lifecycle changes only confirm the work order record, using the
                    // work order carried in the package; removeWorkOrder is passed through
                    // unchanged.
                    case ChangeType.Create:
                    case ChangeType.Read:
                    case ChangeType.Start:
                    case ChangeType.Pause:
                    case ChangeType.Resume:
                    case ChangeType.Stop:
                    case ChangeType.Save:
                    case ChangeType.Submit:
                        results.AddRange(_workOrderRepository.ConfirmWorkOrderUpload(connection, userProfileConnectionId, entry,
                            syncPackage.WorkOrder, removeWorkOrder));
                        break;
                    // A sign-off confirms both the work order and its documents. Both results go
                    // into one notification, so a problem in either undoes the whole confirmation,
                    // including the entry deletion.
                    case ChangeType.SignOff:
                        results.AddRange(_workOrderRepository.ConfirmWorkOrderUpload(connection, userProfileConnectionId, entry,
                            syncPackage.WorkOrder, removeWorkOrder));
                        results.AddRange(await _documentsRepository.ConfirmWorkDocumentUploadAsync(connection, entry));
                        break;
                    case ChangeType.RenameDocument:
                    case ChangeType.SaveDocumentContent:
                    case ChangeType.DeleteDocument:
                        results.AddRange(await _documentsRepository.ConfirmWorkDocumentUploadAsync(connection, entry));
                        break;
                    // StartTask and SaveTask run the same confirmation but are kept as separate
                    // cases.
                    case ChangeType.StartTask:
                        results.AddRange(_workTaskRepository.ConfirmUpload(connection, entry));
                        break;
                    case ChangeType.SaveTask:
                        results.AddRange(_workTaskRepository.ConfirmUpload(connection, entry));
                        break;
                    // For labour, spare and downtime changes, the entry must carry the child
                    // record id and the package must contain that record. The asserts state both
                    // preconditions before the lookup result is used.
                    case ChangeType.SaveTaskLabour:
                        Check.Assert(entry.TaskLabourId.HasValue, () => "TaskLabourId must have a value for ChangeType.SaveTaskLabour");
                        var labourRecord = syncPackage.FindLabourRecord(entry.TaskLabourId.Value);
                        Check.Assert(labourRecord != null, () => "For ChangeType.SaveTaskLabour, syncPackage must contain the corresponding labour record.");

                        results.AddRange(_workTaskLabourRepository.ConfirmLabourItemUpload(userProfileConnectionId,
                            connection, entry, labourRecord));
                        break;
                    case ChangeType.SaveTaskSpare:
                        Check.Assert(entry.TaskSpareId.HasValue, () => "TaskSpareId must have a value for ChangeType.SaveTaskSpare");
                        var spareSaveRecord = syncPackage.FindSpareRecord(entry.TaskSpareId.Value);
                        Check.Assert(spareSaveRecord != null, () => "For ChangeType.SaveTaskSpare, syncPackage must contain the corresponding spare record.");

                        results.AddRange(_workTaskSparesRepository.ConfirmSpareSaveUpload(connection, entry, spareSaveRecord));

                        break;
                    // A spare deletion still looks the spare up in the package, so the package
                    // must carry the deleted spare's record for the confirmation to use.
                    case ChangeType.DeleteTaskSpare:
                        Check.Assert(entry.TaskSpareId.HasValue, () => "TaskSpareId must have a value for ChangeType.DeleteTaskSpare");
                        var spareDeleteRecord = syncPackage.FindSpareRecord(entry.TaskSpareId.Value);
                        Check.Assert(spareDeleteRecord != null, () => "For ChangeType.DeleteTaskSpare, syncPackage must contain the corresponding spare record.");

                        results.AddRange(_workTaskSparesRepository.ConfirmSpareDeleteUpload(connection, entry, spareDeleteRecord));

                        break;
                    case ChangeType.SaveWorkOrderDowntime:
                        Check.Assert(entry.WorkOrderDowntimeId.HasValue, () => "WorkOrderDowntimeId must have a value for ChangeType.SaveWorkOrderDowntime");
                        var downtimeRecord = syncPackage.FindWorkOrderDowntimeRecord(entry.WorkOrderDowntimeId.Value);
                        Check.Assert(downtimeRecord != null, () => "For ChangeType.SaveWorkOrderDowntime, syncPackage must contain the corresponding work order downtime record.");

                        results.AddRange(_workOrderDowntimesRepository.ConfirmUpload(connection, entry, downtimeRecord));
                        break;
                    // Downtime deletion uses the same package lookup as downtime save, so the
                    // deleted downtime record must also be present in the package.
                    case ChangeType.DeleteWorkOrderDowntime:
                        Check.Assert(entry.WorkOrderDowntimeId.HasValue, () => "WorkOrderDowntimeId must have a value for ChangeType.DeleteWorkOrderDowntime");
                        var downtimeToDeleteRecord = syncPackage.FindWorkOrderDowntimeRecord(entry.WorkOrderDowntimeId.Value);
                        Check.Assert(downtimeToDeleteRecord != null, () => "For ChangeType.DeleteWorkOrderDowntime, syncPackage must contain the corresponding work order downtime record.");

                        results.AddRange(_workOrderDowntimesRepository.ConfirmWorkOrderDowntimeDeleteUpload(connection, entry, downtimeToDeleteRecord));
                        break;

                    // An unhandled change type adds a notification item instead of throwing, so
                    // the validity check below decides whether the entry deletion is kept.
                    default:
                        results.Add(new NotificationItem($"ChangeType={entry.Change} not implemented. Could not confirm upload."));
                        break;
                }

                // Release keeps the entry deletion and the record updates. Rollback discards both,
                // so the change log entry is still there after a failed confirmation.
                if (results.IsValid())
                {
                    connection.Release(transaction);
                }
                else
                {
                    connection.Rollback();
                }

                return results;                
            }, operationDescription);
        }

        /// <summary>
        /// Records an upload failure as an error of type Upload against a path built from the
        /// entry's ids. Unlike confirmation, it does not delete the change log entry, does not run
        /// through RunRepositoryTaskAsync and does not null-check entry.
        /// </summary>
        public async Task<Notification> FailUploadAsync(
            int userProfileConnectionId,
            WorkOrderChangeLogEntry entry,
            string error)
        {
            var results = new Notification();

            switch (entry.Change)
            {
                case ChangeType.Create:
                case ChangeType.Read:
                case ChangeType.Start:
                case ChangeType.Pause:
                case ChangeType.Resume:
                case ChangeType.Stop:
                case ChangeType.Save:
                // Unlike in confirmation, a sign-off failure is recorded only against the work
                // order, not against its documents.
                case ChangeType.SignOff:
                case ChangeType.Submit:
                    results.AddRange(await _workOrderErrorsRepository.SaveErrorAsync(ErrorPathBuilder.ForWorkOrder(userProfileConnectionId, entry.WorkOrderId),
                            ErrorType.Upload, error));
                    break;
                // Document, task, labour, spare and downtime cases read the nullable id with
                // .Value, so an entry missing that id throws InvalidOperationException instead of
                // returning a notification.
                case ChangeType.RenameDocument:
                case ChangeType.SaveDocumentContent:
                case ChangeType.DeleteDocument:
                    results.AddRange(await _workOrderErrorsRepository.SaveErrorAsync(
                        ErrorPathBuilder.ForDocument(userProfileConnectionId, entry.WorkOrderId, entry.DocumentId.Value),
                        ErrorType.Upload, error));
                    break;
                case ChangeType.StartTask:
                case ChangeType.SaveTask:
                    results.AddRange(await _workOrderErrorsRepository.SaveErrorAsync(
                        ErrorPathBuilder.ForTask(userProfileConnectionId, entry.WorkOrderId, entry.TaskId.Value),
                        ErrorType.Upload, error));
                    break;
                // The labour path takes TaskId as a nullable value, while TaskLabourId must have a
                // value.
                case ChangeType.SaveTaskLabour:
                    results.AddRange(await _workOrderErrorsRepository.SaveErrorAsync(
                        ErrorPathBuilder.ForTaskLabour(userProfileConnectionId, entry.WorkOrderId, entry.TaskId, entry.TaskLabourId.Value),
                        ErrorType.Upload, error));
                    break;
                case ChangeType.SaveTaskSpare:
                case ChangeType.DeleteTaskSpare:
                    results.AddRange(await _workOrderErrorsRepository.SaveErrorAsync(
                        ErrorPathBuilder.ForTaskSpare(userProfileConnectionId, entry.WorkOrderId, entry.TaskSpareId.Value),
                        ErrorType.Upload, error));
                    break;
                case ChangeType.SaveWorkOrderDowntime:
                case ChangeType.DeleteWorkOrderDowntime:
                    results.AddRange(await _workOrderErrorsRepository.SaveErrorAsync(
                        ErrorPathBuilder.ForWorkOrderDowntime(userProfileConnectionId, entry.WorkOrderId, entry.WorkOrderDowntimeId.Value),
                        ErrorType.Upload, error));
                    break;
                // Unknown change types report the problem in the returned notification; no error
                // is saved for them.
                default:
                    results.Add(new NotificationItem($"ChangeType={entry.Change} not implemented. Could not Fail upload."));
                    break;
            }

            return results;
        }


        /// <summary>
        /// Builds one sync package per work order that has pending change log entries. Work orders
        /// that cannot sync, or that have download errors, are skipped. Problems are reported
        /// through the caller-supplied notification, which RunRepositoryTaskAsync also receives.
        /// </summary>
        public async Task<List<WorkOrderSyncPackage>> FetchWorkOrderSyncPackagesAsync(
            int userProfileConnectionId,
            Notification results)
        {
            var operationDescription = $"Sync Repository Mediator: Fetching work order sync packages for UserProfileConnectionId: {userProfileConnectionId}";

            return await RunRepositoryTaskAsync((connection, notification) =>
            {
                // Grouping by WorkOrderId gives one package candidate per work order. For example,
                // entries for work orders 5, 5 and 9 form two groups, one holding two entries and
                // one holding one.
                var wosGroups = _changeLogRepository.FetchChangeLog(connection, userProfileConnectionId)
                    .GroupBy(x => x.WorkOrderId)
                    .ToList();

                Logger.Debug($"Sync Repository Mediator:  Fetching work order sync packages: {wosGroups.Select(x => x.Key).Count()} found.");

                var results = new List<WorkOrderSyncPackage>();

                foreach (var group in wosGroups)
                {
                    int workOrderId = group.Key;

                    var workOrder = _workOrderRepository.FetchWorkOrder(connection, workOrderId);
                    // A work order whose CanSync is false is skipped and its entries stay in the
                    // change log.
                    if (!workOrder.CanSync)
                    {
                        Logger.Debug($"Sync Repository Mediator:  Work order with id {workOrderId} is not ready to sync as it has no asset data.");
                        continue;
                    }

                    // Because the check reads the shared notification, once any earlier fetch has
                    // made it invalid, every remaining work order is skipped as well.
                    if (_workOrderErrorsRepository.HasDownloadErrors(connection, workOrderId, notification) ||
                        !notification.IsValid())
                    {
                        continue;
                    }

                    // The group is turned into a list once, so it can serve as the package's
                    // change log and be scanned by each of the change-kind checks below.
                    var workOrderChanges = group.ToList();

                    // Each related collection is loaded only when the work order's changes include
                    // that kind of change. Otherwise it is an empty list, so consumers never see
                    // null collections. The tasks fetch passes true as its final argument.
                    var package = new WorkOrderSyncPackage
                    {
                        ChangeLog = workOrderChanges,
                        WorkOrder = workOrder,
                        Tasks = workOrderChanges.HasTaskChanges()
                            ? _workTaskRepository.FetchTasks(connection, workOrderId, notification, true)
                            : new List<WorkTask>(),
                        Labour = workOrderChanges.HasLabourChanges()
                            ? _workTaskLabourRepository.FetchWorkTaskLabourByWorkOrder(connection, workOrderId, notification)
                            : new List<WorkTaskLabour>(),
                        Documents = (workOrderChanges.HasDocumentChanges())
                            ? _documentsRepository.FetchWorkOrderDocuments(connection, workOrderId, true)
                            : new List<WorkOrderDocument>(),
                        Spares = (workOrderChanges.HasSparesChanges())
                            ? _workTaskSparesRepository.FetchWorkTaskSparesByWorkOrderId(connection, workOrderId, notification)
                            : new List<WorkTaskSpare>(),
                        WorkOrderDowntimes = (workOrderChanges.HasWorkOrderDowntimesChanges())
                            ? _workOrderDowntimesRepository.FetchWorkOrderDowntimes(connection, workOrderId, notification)
                            : new List<WorkOrderDowntime>()
                    };

                    results.Add(package);
                }

                // Work orders skipped above are simply absent from the result, so an empty list
                // can mean either no pending changes or nothing ready to sync.
                return results;

            }, results, operationDescription);
        }
    }
}
