/*
 * Saves a batch of downloaded work task labour records into the local database. Each record is
 * matched by server id against labour rows already stored for the user profile connection; matches
 * are updated, the rest are inserted under their parent task and work order. Staff members that
 * the records reference and that are not yet stored locally are inserted too, and their local ids
 * are copied onto the labour records. A per-call MobileData object carries the local id lookups
 * between the steps, and LabourDataToPersist carries the pending inserts and updates. After
 * saving, download errors for the labour rows are cleared and an update event is published.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    public class SaveLabourDownloadsCommand : SaveDownloadsWithReferencesCommandBase<WorkTaskLabour>
                                            , ISaveLabourDownloadsCommand
    {
        private readonly IWorkOrderErrorsRepository _errorsRepository;
        private readonly ISyncLabourDownloadsRepository _labourDownloadsRepository;

        public SaveLabourDownloadsCommand(IDbStore dbStore, IOfflineStore offlineStore)
            : base(dbStore, offlineStore)
        {
            _labourDownloadsRepository = offlineStore.SyncLabourDownloads;
            _errorsRepository = offlineStore.Errors;
        }

        /// <summary>
        /// Each call gets a fresh LabourDataToPersist and MobileData, so no lookup state is shared
        /// between runs. The casts in the overrides below depend on these exact types being used
        /// here.
        /// </summary>
        public async Task<ApplicationCommandResult> ExecuteAsync(SaveDownloadsContext<WorkTaskLabour> context)
        {
            var executionContext = new ExecutionContext<WorkTaskLabour>(new LabourDataToPersist(), new MobileData());

            return await ExecuteAsync(context, executionContext);
        }

        /// <summary>
        /// Download errors are cleared for every mobile id in LabourMobileIds. Because
        /// InsertHeaderRecords refreshes that lookup, newly inserted rows are covered as well as
        /// updated ones.
        /// </summary>
        protected override void CleanupAndPublish(ExecutionContext<WorkTaskLabour> executionContext, IDbConnection connection)
        {
            var mobileData = (MobileData)executionContext.MobileData;

            _errorsRepository.ClearWorkOrderDownloadErrors(connection, mobileData.LabourMobileIds.Select(x => x.Value));

            Mxp.Messenger.Publish(new WorkTaskLabourUpdatedEvent(this, new CollectionUpdatedEventArgs<WorkTaskLabour>(executionContext.ServerRecords, true)));
        }

        protected override void FetchPreExistingReferenceData(ExecutionContext<WorkTaskLabour> executionContext, IDbConnection connection)
        {
            var mobileData = (MobileData)executionContext.MobileData;

            // Loads the staff members already stored for this connection, keyed by server id, so
            // that only missing ones are inserted later.
            mobileData.StaffMembers = ReferenceDataRepository.FetchReferenceDataByServerId<StaffMember>(connection, executionContext.UserProfileConnectionId);
        }

        /// <summary>
        /// LabourMobileIds must already be filled by RefreshHeaderRecords. For example, with stored
        /// ids {10→5} and server records 10 and 11, record 10 gets Id 5 and goes to MasterUpdates,
        /// while record 11 goes to MasterInserts.
        /// </summary>
        protected override void FindHeadersToSave(ExecutionContext<WorkTaskLabour> executionContext, IDbConnection connection)
        {
            foreach (var record in executionContext.ServerRecords)
            {
                int existingId;
                if (((MobileData)executionContext.MobileData).LabourMobileIds.TryGetValue(record.ServerId.Value, out existingId))
                {
                    record.Id = existingId;
                    executionContext.DataToPersist.MasterUpdates.Add(record);
                }
                else
                {
                    executionContext.DataToPersist.MasterInserts.Add(record);
                    record.UserProfileConnectionId = executionContext.UserProfileConnectionId;
                }
            }

            // Fetch parentids
            var serverTaskIds = executionContext.DataToPersist.MasterInserts.Select(x => x.ParentServerId.Value);
            // Only inserted records need their parent ids resolved. The indexer throws if a parent
            // task's server id has no local task, so the parent tasks must be stored before their
            // labour.
            var taskIdMapping = _labourDownloadsRepository.FetchTaskIds(connection, executionContext.UserProfileConnectionId, serverTaskIds.ToList());
            foreach (var record in executionContext.DataToPersist.MasterInserts)
            {
                record.ParentId = taskIdMapping[record.ParentServerId.Value].MobileTaskId;
                record.WorkOrderId = taskIdMapping[record.ParentServerId.Value].MobileWorkOrderId;
            }
        }

        protected override void FindReferenceDataToSave(ExecutionContext<WorkTaskLabour> executionContext, IDbConnection connection)
        {
            var dataToPersist = (LabourDataToPersist)executionContext.DataToPersist;
            var mobileData = (MobileData)executionContext.MobileData;
            dataToPersist.StaffMembers = this.FindReferenceDataToPersist(executionContext, mobileData.StaffMembers);
        }

        protected override void Initialise(SaveDownloadsContext<WorkTaskLabour> context, ExecutionContext<WorkTaskLabour> executionContext)
        {
            base.Initialise(context, executionContext);

            // These checks allow the .Value reads in the other steps, such as the parent and staff
            // lookups, to assume the ids are set.
            Check.Assert(
                context.DownloadedRecords.All(x => x.ParentServerId.HasValue)
                , () => "ParentServerId must be set on downloaded labour records."
            );
            Check.Assert(
                context.DownloadedRecords.All(x => x.ServerStaffMemberId.HasValue)
                , () => "ServerStaffMemberId must be set on downloaded labour records."
            );
            Check.Assert(
                context.DownloadedRecords.All(x => x.ServerWorkOrderId.HasValue)
                , () => "ServerWorkOrderId must be set on downloaded labour records."
            );
        }

        protected override void InsertHeaderRecords(ExecutionContext<WorkTaskLabour> executionContext, IDbConnection connection)
        {
            // If nothing is new, both the insert and the refresh query are skipped.
            if (executionContext.DataToPersist.MasterInserts.Count <= 0) return;

            _labourDownloadsRepository.InsertDownloadedLabour(connection, executionContext.DataToPersist.MasterInserts);

            // The insert does not return ids, so the lookup is reloaded to pick them up.
            // Continuing the example, a refresh returning {10→5, 11→6} gives record 11 an Id of 6.
            RefreshHeaderRecords(executionContext, connection);
            foreach (var record in executionContext.DataToPersist.MasterInserts)
            {
                record.Id = ((MobileData)executionContext.MobileData).LabourMobileIds[record.ServerId.Value];
            }
        }

        protected override void InsertReferenceData(ExecutionContext<WorkTaskLabour> executionContext, IDbConnection connection)
        {
            var dataToPersist = (LabourDataToPersist)executionContext.DataToPersist;
            var mobileData = (MobileData)executionContext.MobileData;
            InsertReferenceData(executionContext, connection, dataToPersist.StaffMembers, mobileData.StaffMembers);
        }

        protected override void RefreshHeaderRecords(ExecutionContext<WorkTaskLabour> executionContext, IDbConnection connection)
        {
            var labourIds = _labourDownloadsRepository.FetchExistingLabourIds(connection, executionContext.UserProfileConnectionId, executionContext.ServerRecords.Select(x => x.ServerId.Value).ToList());

            ((MobileData)executionContext.MobileData).LabourMobileIds = labourIds;
        }

        protected override void SetHeaderReferences(ExecutionContext<WorkTaskLabour> executionContext, IDbConnection connection)
        {
            var mobileData = (MobileData)executionContext.MobileData;

            // The indexer throws if a staff server id is in neither the stored nor the newly
            // inserted staff, so InsertReferenceData must run first.
            foreach (var record in executionContext.ServerRecords.Where(x => x.ServerStaffMemberId.HasValue))
            {
                record.StaffMemberId = mobileData.StaffMembers[record.ServerStaffMemberId.Value].Id;
            }
        }

        protected override void UpdateHeaderRecords(ExecutionContext<WorkTaskLabour> executionContext, IDbConnection connection)
        {
            _labourDownloadsRepository.UpdateDownloadedLabour(connection, executionContext.UserProfileConnectionId, executionContext.DataToPersist.MasterUpdates);
        }

        /// <summary>
        /// Builds the staff members that are referenced but not yet stored, keyed by server id.
        /// Null models are skipped. When two records reference the same server id, the model from
        /// the later record replaces the earlier one, so each id is inserted only once.
        /// </summary>
        private Dictionary<long, T> FindReferenceDataToPersist<T>(ExecutionContext<WorkTaskLabour> executionContext, Dictionary<long, T> existingReferenceRecords)
            where T : class, IReferenceModel, new()
        {
            var newReferenceRecords = new Dictionary<long, T>();

            foreach (var record in executionContext.ServerRecords)
            {
                var referenceModel = record.AsReferenceModel<WorkTaskLabour, T>();
                if (referenceModel != null && !existingReferenceRecords.ContainsKey(referenceModel.ServerId))
                {
                    newReferenceRecords[referenceModel.ServerId] = referenceModel;
                    referenceModel.UserProfileConnectionId = executionContext.UserProfileConnectionId;
                }
            }

            return newReferenceRecords;
        }

        private class LabourDataToPersist : DataToPersist<WorkTaskLabour>
        {
            public Dictionary<long, StaffMember> StaffMembers { get; set; }
        }

        /// <summary>
        /// Per-call lookups from server id to local data, filled by the fetch and refresh steps.
        /// </summary>
        private class MobileData
        {
            public Dictionary<long, int> LabourMobileIds { get; set; }
            public Dictionary<long, StaffMember> StaffMembers { get; set; }
        }
    }
}
