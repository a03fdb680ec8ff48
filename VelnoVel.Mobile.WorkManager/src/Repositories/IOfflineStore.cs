/*
 * Gathers the offline store's repositories behind one object, each exposed as a get-only property.
 * Lookup repositories such as FailureTypes or TimeLossReasons sit beside Sync...Downloads
 * repositories that apply server downloads to the same data. SyncRepositoryMediator handles the
 * upload side, working from change log entries.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface IOfflineStore
    {
        /// <summary>
        /// Holds the WorkOrderChangeLogEntry records that the document and sync mediator calls take
        /// as input.
        /// </summary>
        IChangeLogRepository ChangeLog { get; }

        IDocumentsRepository Documents { get; }

        IWorkOrderErrorsRepository Errors { get; }

        IFailureRepository Failures { get; }

        IFailureTypeRepository FailureTypes { get; }

        IWorkOrderPreconfiguredReasonsRepository PreconfiguredReasons { get; }

        IReferenceDataRepository ReferenceData { get; }

        IRepairTypeRepository RepairTypes { get; }

        IRootCauseRepository RootCauses { get; }

        ISettingsRepository Settings { get; }

        IStaffMemberRepository StaffMembers { get; }

        ISyncDocumentDownloadsRepository SyncDocumentDownloads { get; }

        ISyncFailureDownloadsRepository SyncFailureDownloads { get; }

        ISyncFailureTypeDownloadsRepository SyncFailureTypeDownloads { get; }

        ISyncLabourDownloadsRepository SyncLabourDownloads { get; }

        ISyncRepairTypeDownloadsRepository SyncRepairTypeDownloads { get; }

        /// <summary>
        /// Fetches work order sync packages and confirms or fails each upload against its change
        /// log entry.
        /// </summary>
        ISyncRepositoryMediator SyncRepositoryMediator { get; }

        ISyncRootCauseDownloadsRepository SyncRootCauseDownloads { get; }

        ISyncSpareDownloadsRepository SyncSpareDownloads { get; }

        ISyncStaffMemberDownloadsRepository SyncStaffMemberDownloads { get; }

        ISyncTaskDownloadsRepository SyncTaskDownloads { get; }

        /// <summary>
        /// Deletes through an operation context, while the saves repository below works on a
        /// caller's IDbConnection.
        /// </summary>
        ISyncWorkOrderDownloadDeletesRepository SyncWorkOrderDownloadDeletes { get; }

        ISyncWorkOrderDownloadSavesRepository SyncWorkOrderDownloadSaves { get; }

        ISyncWorkOrderPreconfiguredReasonDownloadsRepository SyncWorkOrderPreconfiguredReasonDownloads { get; }

        IUserProfileConnectionsRepository UserProfileConnections { get; }

        IUserProfilesRepository UserProfiles { get; }

        IWorkOrderRepository WorkOrders { get; }

        IWorkTaskLabourRepository WorkTaskLabour { get; }

        IWorkTasksRepository WorkTasks { get; }

        IWorkTaskSparesRepository WorkTaskSpares { get; }

       
        ISyncTypeOfWorkDownloadsRepository SyncTypeOfWorkDownloads { get; }

        ISyncSystemOptionsApplicableWorkOrderStatusDownloadsRepository SyncSystemOptionsApplicableWorkOrderStatusDownloads { get; }
        ITypeOfWorkRepository TypesOfWork { get; }

        IProfilesRepository Profiles { get; }

        /// <summary>
        /// Saves, deletes and fetches SyncRecord rows, mostly on a caller's connection.
        /// </summary>
        ISyncRecordRepository SyncRecords { get; }


        ISyncWorkOrderDowntimeDownloadsRepository SyncWorkOrderDowntimesDownloads { get; }
        IWorkOrderDowntimesRepository WorkOrderDowntimes { get; }
        /// <summary>
        /// Lookup side of time loss reasons; the downloads repository on the next line saves and
        /// deletes downloaded reasons.
        /// </summary>
        ITimeLossReasonRepository TimeLossReasons {get;}
        ISyncTimeLossReasonDownloadsRepository SyncTimeLossReasonDownloads {get;}

    }
}
