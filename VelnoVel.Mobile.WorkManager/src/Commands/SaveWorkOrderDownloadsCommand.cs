/*
 * Saves a batch of work orders downloaded from the server into the local database, together with
 * the staff and failure-related reference rows they point to, by filling in the steps of the
 * shared download-save base class. Each run carries two per-run holders: MobileData, which caches
 * rows already stored locally keyed by server id, and WorkOrderDataToPersist, which collects what
 * must be written. Incoming work orders are split into updates (already stored, so they take the
 * stored mobile id and status) and inserts (new, so they get an initial status and are read back
 * to learn their mobile id). Reference records are filtered against what is stored, and the server
 * foreign keys on each work order are then translated into local ids. Finally, download errors are
 * cleared, cached copies are dropped, and the refreshed work orders are published to subscribers.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Cache;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Features;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    public class SaveWorkOrderDownloadsCommand
        : SaveDownloadsWithReferencesCommandBase<WorkOrder>, ISaveWorkOrderDownloadsCommand
    {

        #region Fields

        /// <summary>
        /// In-memory work order cache; stale entries for the saved work orders are removed from it
        /// once the save finishes.
        /// </summary>
        private readonly IOfflineCache _cache;
        /// <summary>
        /// Holds per-work-order download errors, which are cleared for every work order touched by
        /// this run.
        /// </summary>
        private readonly IWorkOrderErrorsRepository _errorsRepository;
        /// <summary>
        /// Reads, inserts and updates the work order header rows themselves; taken from the offline
        /// store in the constructor rather than injected separately.
        /// </summary>
        private readonly ISyncWorkOrderDownloadSavesRepository _workOrderDownloadsRepository;

        #endregion Fields

        #region Constructors

        public SaveWorkOrderDownloadsCommand(IDbStore dbStore, IOfflineCache cache, IOfflineStore offlineStore) : base(dbStore, offlineStore)
        {
            // Only the cache is checked here; dbStore and offlineStore go to the base constructor,
            // and offlineStore is dereferenced on the next lines.
            Check.ArgumentNotNull(cache);
            _cache = cache;
            _workOrderDownloadsRepository = offlineStore.SyncWorkOrderDownloadSaves;
            _errorsRepository = offlineStore.Errors;
        }

        #endregion Constructors

        #region Methods

        public async Task<ApplicationCommandResult> ExecuteAsync(SaveDownloadsContext<WorkOrder> context)
        {
            // A fresh context per call keeps the stored-row lookups and pending writes of one
            // download from leaking into another.
            var executionContext =
                new ExecutionContext<WorkOrder>(new WorkOrderDataToPersist(),
                                                    new MobileData());

            return await ExecuteAsync(context, executionContext);
        }

        protected override void CleanupAndPublish(ExecutionContext<WorkOrder> executionContext, IDbConnection connection)
        {
            // Clears errors for every work order found in local storage during this run, which
            // after the header insert includes the newly inserted ones.
            _errorsRepository.ClearWorkOrderDownloadErrors(connection, ((MobileData)executionContext.MobileData).WorkOrders.Select(x => x.Value.MobileId));

            // Id.Value must be set on every server record by now: updates get it from the stored
            // row and inserts get it after being read back, otherwise this throws.
            _cache.WorkOrders.RemoveRange(executionContext.ServerRecords, x => x.Id.Value);

            //Notify everyone
            IEnumerable<int> ids = executionContext.ServerRecords.Select(x => x.Id.Value);
            List<WorkOrder> updatedCollection = new List<WorkOrder>();
            foreach (int id in ids)
            {
                // Each work order is re-read from the store, so subscribers receive the persisted
                // state, including the kept mobile status and resolved local ids, rather than the
                // raw download.
                updatedCollection.Add(OfflineStore.WorkOrders.FetchWorkOrder(connection, id));
            }
            Messenger.Publish(new WorkOrdersUpdatedEvent(this,
                                                                       new CollectionUpdatedEventArgs<WorkOrder>(updatedCollection, true)));
        }

        protected override void FetchPreExistingReferenceData(ExecutionContext<WorkOrder> executionContext, IDbConnection connection)
        {
            MobileData mobileData = (MobileData)executionContext.MobileData;
            // Each dictionary is keyed by server id and scoped to the current user profile
            // connection; SetHeaderReferences later indexes these by the server ids carried on the
            // work orders.
            mobileData.StaffMembers = ReferenceDataRepository.FetchReferenceDataByServerId<StaffMember>(connection, executionContext.UserProfileConnectionId);
            mobileData.Components = ReferenceDataRepository.FetchReferenceDataByServerId<Component>(connection, executionContext.UserProfileConnectionId);
            mobileData.FailureTypes = ReferenceDataRepository.FetchReferenceDataByServerId<FailureType>(connection, executionContext.UserProfileConnectionId);
            mobileData.Failures = ReferenceDataRepository.FetchReferenceDataByServerId<Failure>(connection, executionContext.UserProfileConnectionId);
            mobileData.RootCauses = ReferenceDataRepository.FetchReferenceDataByServerId<RootCause>(connection, executionContext.UserProfileConnectionId);
            mobileData.RepairTypes = ReferenceDataRepository.FetchReferenceDataByServerId<RepairType>(connection, executionContext.UserProfileConnectionId);
            mobileData.TypesOfWork = ReferenceDataRepository.FetchReferenceDataByServerId<TypeOfWork>(connection, executionContext.UserProfileConnectionId);
        }

        protected override void FindHeadersToSave(ExecutionContext<WorkOrder> executionContext, IDbConnection connection)
        {
            foreach (WorkOrder updatedWorkOrder in executionContext.ServerRecords)
            {
                WorkOrderDownloadData existingWorkOrder;
                // Relies on MobileData.WorkOrders having been filled by RefreshHeaderRecords; a
                // null dictionary here would throw.
                if (((MobileData)executionContext.MobileData).WorkOrders.TryGetValue(updatedWorkOrder.ServerId.Value, out existingWorkOrder))
                {
                    // Reusing the stored mobile id makes the update hit the existing row, and
                    // keeping the stored MobileStatus stops a download from resetting local
                    // progress on the work order.
                    updatedWorkOrder.Id = existingWorkOrder.MobileId;
                    updatedWorkOrder.MobileStatus = existingWorkOrder.MobileStatus;
                    executionContext.DataToPersist.MasterUpdates.Add(updatedWorkOrder);
                }
                else
                {
                    executionContext.DataToPersist.MasterInserts.Add(updatedWorkOrder);
                    if (Mxp.App.Features.CanUploadServerTemporaryDocuments())
                    {
                        //set to not read so we know the not read statuses only relate to the server's temporary documents.
                        updatedWorkOrder.MobileStatus = MobileStatus.NotRead;
                    }
                    else
                    {
                        //set to not started so error corrections stay red until the work order is modified (for 1.x)
                        updatedWorkOrder.MobileStatus = MobileStatus.NotStarted;
                    }
                    // Only new rows are stamped with the connection id; updated rows keep whatever
                    // the download carries.
                    updatedWorkOrder.UserProfileConnectionId = executionContext.UserProfileConnectionId;
                }
            }
        }

        protected override void FindReferenceDataToSave(ExecutionContext<WorkOrder> executionContext, IDbConnection connection)
        {
            WorkOrderDataToPersist dataToPersist = (WorkOrderDataToPersist)executionContext.DataToPersist;
            MobileData mobileData = (MobileData)executionContext.MobileData;
            // Each call yields only the reference records that are not already stored, so records
            // present on the device are never re-inserted.
            dataToPersist.Components = FindReferenceDataToPersist(executionContext, mobileData.Components);
            dataToPersist.StaffMembers = FindReferenceDataToPersist(executionContext, mobileData.StaffMembers);
            dataToPersist.FailureTypes = FindReferenceDataToPersist(executionContext, mobileData.FailureTypes);
            dataToPersist.Failures = FindReferenceDataToPersist(executionContext, mobileData.Failures);
            dataToPersist.RootCauses = FindReferenceDataToPersist(executionContext, mobileData.RootCauses);
            dataToPersist.RepairTypes = FindReferenceDataToPersist(executionContext, mobileData.RepairTypes);
            dataToPersist.TypesOfWork = FindReferenceDataToPersist(executionContext, mobileData.TypesOfWork);
        }

        protected override void InsertHeaderRecords(ExecutionContext<WorkOrder> executionContext, IDbConnection connection)
        {
            // Nothing is inserted and no refresh happens when every downloaded work order already
            // exists locally.
            if (executionContext.DataToPersist.MasterInserts.Count <= 0)
                return;

            _workOrderDownloadsRepository.InsertDownloadedWorkOrders(connection, executionContext.DataToPersist.MasterInserts);
            // Re-reading after the insert is what reveals the mobile ids the database assigned;
            // the inserted objects do not carry them yet.
            RefreshHeaderRecords(executionContext, connection);
            foreach (WorkOrder mobileWorkOrder in executionContext.DataToPersist.MasterInserts)
            {
                // Looked up by server id in the refreshed dictionary; if an inserted row were not
                // read back, the indexer would throw KeyNotFoundException.
                mobileWorkOrder.Id = ((MobileData)executionContext.MobileData).WorkOrders[mobileWorkOrder.ServerId.Value].MobileId;
            }
        }

        protected override void InsertReferenceData(ExecutionContext<WorkOrder> executionContext, IDbConnection connection)
        {
            WorkOrderDataToPersist dataToPersist = (WorkOrderDataToPersist)executionContext.DataToPersist;
            MobileData mobileData = (MobileData)executionContext.MobileData;
            // Each call hands the new records and the matching dictionary of stored records to the
            // base InsertReferenceData, one reference type at a time.
            InsertReferenceData(executionContext, connection, dataToPersist.StaffMembers, mobileData.StaffMembers);
            InsertReferenceData(executionContext, connection, dataToPersist.Components, mobileData.Components);
            InsertReferenceData(executionContext, connection, dataToPersist.FailureTypes, mobileData.FailureTypes);
            InsertReferenceData(executionContext, connection, dataToPersist.Failures, mobileData.Failures);
            InsertReferenceData(executionContext, connection, dataToPersist.RootCauses, mobileData.RootCauses);
            InsertReferenceData(executionContext, connection, dataToPersist.RepairTypes, mobileData.RepairTypes);
            InsertReferenceData(executionContext, connection, dataToPersist.TypesOfWork, mobileData.TypesOfWork);
        }

        protected override void RefreshHeaderRecords(ExecutionContext<WorkOrder> executionContext, IDbConnection connection)
        {
            // Fetches only stored work orders for this connection whose server id is among the
            // incoming records, so the lookup stays limited to the current batch.
            Dictionary<long, WorkOrderDownloadData> workOrders = _workOrderDownloadsRepository.FetchExistingDownloadWorkOrders(connection,
                                                                             executionContext.UserProfileConnectionId,
                                                                             executionContext.ServerRecords.Select(x => x.ServerId.Value))
                                                      .ToDictionary(x => x.ServerId, workOrder => workOrder);
            ((MobileData)executionContext.MobileData).WorkOrders = workOrders;
        }

        protected override void SetHeaderReferences(ExecutionContext<WorkOrder> executionContext, IDbConnection connection)
        {
            MobileData mobileData = (MobileData)executionContext.MobileData;
            // Applied to every server record, inserts and updates alike, turning each server
            // foreign key into the local Id of the referenced row.
            foreach (WorkOrder mobileWorkOrder in executionContext.ServerRecords)
            {
                // A null server key leaves the local key as it was; a server key with no entry in
                // the dictionary throws KeyNotFoundException, so the referenced record must be
                // stored or inserted by now.
                if (mobileWorkOrder.ServerStaffId.HasValue)
                {
                    mobileWorkOrder.StaffId = mobileData.StaffMembers[mobileWorkOrder.ServerStaffId.Value].Id;
                }

                if (mobileWorkOrder.FailedComponentServerId.HasValue)
                {
                    mobileWorkOrder.FailedComponentId = mobileData.Components[mobileWorkOrder.FailedComponentServerId.Value].Id;
                }

                if (mobileWorkOrder.FailureTypeServerId.HasValue)
                {
                    mobileWorkOrder.FailureTypeId = mobileData.FailureTypes[mobileWorkOrder.FailureTypeServerId.Value].Id;
                }

                if (mobileWorkOrder.FailureServerId.HasValue)
                {
                    mobileWorkOrder.FailureId = mobileData.Failures[mobileWorkOrder.FailureServerId.Value].Id;
                }

                if (mobileWorkOrder.RootCauseServerId.HasValue)
                {
                    mobileWorkOrder.RootCauseId = mobileData.RootCauses[mobileWorkOrder.RootCauseServerId.Value].Id;
                }

                if (mobileWorkOrder.RepairTypeServerId.HasValue)
                {
                    mobileWorkOrder.RepairTypeId = mobileData.RepairTypes[mobileWorkOrder.RepairTypeServerId.Value].Id;
                }

                if (mobileWorkOrder.TypeOfWorkServerId.HasValue)
                {
                    mobileWorkOrder.TypeOfWorkId = mobileData.TypesOfWork[mobileWorkOrder.TypeOfWorkServerId.Value].Id;
                }
            }
        }

        protected override void UpdateHeaderRecords(ExecutionContext<WorkOrder> executionContext, IDbConnection connection)
        {
            // Called even when MasterUpdates is empty; how an empty list is handled is left to the
            // repository.
            _workOrderDownloadsRepository.UpdateDownloadedWorkOrders(connection, executionContext.DataToPersist.MasterUpdates);
        }

        /// <summary>
        /// Builds the set of new reference rows of type T carried by the downloaded work orders,
        /// keyed by server id.
        /// </summary>
        private Dictionary<long, T> FindReferenceDataToPersist<T>(ExecutionContext<WorkOrder> executionContext, Dictionary<long, T> existingReferenceRecords)
            where T : class, IReferenceModel, new()
        {
            Dictionary<long, T> recordsToSave = new Dictionary<long, T>();

            foreach (WorkOrder workOrder in executionContext.ServerRecords)
            {
                // A work order that carries no T yields null and is skipped.
                T itemToSave = workOrder.AsReferenceModel<WorkOrder, T>();
                if ((itemToSave != null) && (!existingReferenceRecords.ContainsKey(itemToSave.ServerId)))
                {
                    // Keying by server id collapses duplicates: if three work orders reference the
                    // same unstored component with server id 7, one entry is kept, the last one
                    // seen.
                    recordsToSave[itemToSave.ServerId] = itemToSave;
                    itemToSave.UserProfileConnectionId = executionContext.UserProfileConnectionId;
                }
            }

            return recordsToSave;
        }

        #endregion Methods

        #region Nested Types

        /// <summary>
        /// Per-run lookup of rows already stored locally, each keyed by server id; filled by
        /// FetchPreExistingReferenceData and RefreshHeaderRecords and read by the later steps.
        /// </summary>
        private class MobileData
        {
            #region Properties

            public Dictionary<long, Component> Components { get; set; }
            public Dictionary<long, Failure> Failures { get; set; }
            public Dictionary<long, FailureType> FailureTypes { get; set; }
            public Dictionary<long, RepairType> RepairTypes { get; set; }
            public Dictionary<long, RootCause> RootCauses { get; set; }
            public Dictionary<long, StaffMember> StaffMembers { get; set; }
            /// <summary>
            /// Maps server id to the stored download data, which supplies the mobile id and mobile
            /// status.
            /// </summary>
            public Dictionary<long, WorkOrderDownloadData> WorkOrders { get; set; }
            public Dictionary<long, TypeOfWork> TypesOfWork { get; set; }

            #endregion Properties
        }

        /// <summary>
        /// Adds to the base insert and update lists one dictionary per reference type, holding only
        /// the reference records that need inserting.
        /// </summary>
        private class WorkOrderDataToPersist : DataToPersist<WorkOrder>
        {
            #region Properties

            public Dictionary<long, Component> Components { get; set; }
            public Dictionary<long, Failure> Failures { get; set; }
            public Dictionary<long, FailureType> FailureTypes { get; set; }
            public Dictionary<long, RepairType> RepairTypes { get; set; }
            public Dictionary<long, RootCause> RootCauses { get; set; }
            public Dictionary<long, StaffMember> StaffMembers { get; set; }
            public Dictionary<long, TypeOfWork> TypesOfWork { get; set; }

            #endregion Properties
        }

        #endregion Nested Types
    }
}
