/*
 * Gathers the work-manager repositories behind one IOfflineStore object, so callers reach work
 * orders, tasks, labour, spares, lookups, profiles and the Sync...Downloads repositories from a
 * single place instead of resolving each themselves. The constructor pulls each repository
 * interface from the Mxp.IoC container and stores it in a get-only property, which fixes the set
 * an instance exposes once it is built. The store has no logic of its own; every read or write
 * goes through the repository a property returns.
 */
using VelnoVel.Mobile.Core;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public class OfflineStore : IOfflineStore
    {
        /// <summary>
        /// Each interface is resolved eagerly, one after another, while the store is constructed,
        /// so the container must already hold registrations for all of them by then. Whether two
        /// stores share repository instances depends on how the container registers each interface,
        /// not on this class. Each property below is assigned exactly once here.
        /// </summary>
        public OfflineStore()
        {
            WorkOrders = Mxp.IoC.Resolve<IWorkOrderRepository>();
            Documents = Mxp.IoC.Resolve<IDocumentsRepository>();
            ChangeLog = Mxp.IoC.Resolve<IChangeLogRepository>();
            Settings = Mxp.IoC.Resolve<ISettingsRepository>();
            // Resolved alongside the repositories and only exposed by the store; nothing in this
            // class calls it.
            SyncRepositoryMediator = Mxp.IoC.Resolve<ISyncRepositoryMediator>();
            WorkTasks = Mxp.IoC.Resolve<IWorkTasksRepository>();
            StaffMembers = Mxp.IoC.Resolve<IStaffMemberRepository>();
            WorkTaskLabour = Mxp.IoC.Resolve<IWorkTaskLabourRepository>();
            WorkTaskSpares = Mxp.IoC.Resolve<IWorkTaskSparesRepository>();
            UserProfiles = Mxp.IoC.Resolve<IUserProfilesRepository>();
            UserProfileConnections = Mxp.IoC.Resolve<IUserProfileConnectionsRepository>();
            Errors = Mxp.IoC.Resolve<IWorkOrderErrorsRepository>();
            SyncWorkOrderDownloadDeletes = Mxp.IoC.Resolve<ISyncWorkOrderDownloadDeletesRepository>();
            SyncLabourDownloads = Mxp.IoC.Resolve<ISyncLabourDownloadsRepository>();
            SyncSpareDownloads = Mxp.IoC.Resolve<ISyncSpareDownloadsRepository>();
            SyncTaskDownloads = Mxp.IoC.Resolve<ISyncTaskDownloadsRepository>();
            SyncStaffMemberDownloads = Mxp.IoC.Resolve<ISyncStaffMemberDownloadsRepository>();
            SyncDocumentDownloads = Mxp.IoC.Resolve<ISyncDocumentDownloadsRepository>();
            FailureTypes = Mxp.IoC.Resolve<IFailureTypeRepository>();
            Failures = Mxp.IoC.Resolve<IFailureRepository>();
            RepairTypes = Mxp.IoC.Resolve<IRepairTypeRepository>();
            RootCauses = Mxp.IoC.Resolve<IRootCauseRepository>();
            SyncFailureTypeDownloads = Mxp.IoC.Resolve<ISyncFailureTypeDownloadsRepository>();
            SyncFailureDownloads = Mxp.IoC.Resolve<ISyncFailureDownloadsRepository>();
            SyncRepairTypeDownloads = Mxp.IoC.Resolve<ISyncRepairTypeDownloadsRepository>();
            SyncRootCauseDownloads = Mxp.IoC.Resolve<ISyncRootCauseDownloadsRepository>();
            SyncWorkOrderDownloadSaves = Mxp.IoC.Resolve<ISyncWorkOrderDownloadSavesRepository>();
            // ReferenceDataRepository implements IReferenceDataRepository, so its cleanup,
            // fetch-by-server-id and bulk insert helpers are reached through this property when
            // that class is the registered implementation.
            ReferenceData = Mxp.IoC.Resolve<IReferenceDataRepository>();
            SyncWorkOrderPreconfiguredReasonDownloads = Mxp.IoC.Resolve<ISyncWorkOrderPreconfiguredReasonDownloadsRepository>();
            PreconfiguredReasons = Mxp.IoC.Resolve<IWorkOrderPreconfiguredReasonsRepository>();
            SyncTypeOfWorkDownloads = Mxp.IoC.Resolve<ISyncTypeOfWorkDownloadsRepository>();
            SyncSystemOptionsApplicableWorkOrderStatusDownloads = Mxp.IoC.Resolve<ISyncSystemOptionsApplicableWorkOrderStatusDownloadsRepository>();
            TypesOfWork = Mxp.IoC.Resolve<ITypeOfWorkRepository>();
            // ProfilesRepository implements IProfilesRepository and keeps profiles as JSON files
            // rather than database rows.
            Profiles = Mxp.IoC.Resolve<IProfilesRepository>();
            SyncRecords = Mxp.IoC.Resolve<ISyncRecordRepository>();
            SyncWorkOrderDowntimesDownloads = Mxp.IoC.Resolve<ISyncWorkOrderDowntimeDownloadsRepository>();
            WorkOrderDowntimes = Mxp.IoC.Resolve<IWorkOrderDowntimesRepository>();
            // LookupTimeLossReasonRepository implements ITimeLossReasonRepository, the lookup
            // query keyed by user profile connection.
            TimeLossReasons = Mxp.IoC.Resolve<ITimeLossReasonRepository>();
            SyncTimeLossReasonDownloads = Mxp.IoC.Resolve<ISyncTimeLossReasonDownloadsRepository>();
        }

        /// <summary>
        /// Get-only auto-properties can only be set in a constructor, so none of these can be
        /// swapped after construction; replacing a repository, for example in a test, has to happen
        /// through the container registration.
        /// </summary>
        public ISyncWorkOrderDownloadSavesRepository SyncWorkOrderDownloadSaves { get; }

        public IChangeLogRepository ChangeLog { get; }

        public IDocumentsRepository Documents { get; }

        public IWorkOrderErrorsRepository Errors { get; }

        public IFailureRepository Failures { get; }

        public IFailureTypeRepository FailureTypes { get; }

        public IWorkOrderPreconfiguredReasonsRepository PreconfiguredReasons { get; }

        public IReferenceDataRepository ReferenceData { get; }

        public IRepairTypeRepository RepairTypes { get; }

        public IRootCauseRepository RootCauses { get; }

        public ISettingsRepository Settings { get; }

        public IStaffMemberRepository StaffMembers { get; }

        public ISyncDocumentDownloadsRepository SyncDocumentDownloads { get; }

        public ISyncFailureDownloadsRepository SyncFailureDownloads { get; }

        public ISyncFailureTypeDownloadsRepository SyncFailureTypeDownloads { get; }

        public ISyncStaffMemberDownloadsRepository SyncStaffMemberDownloads { get; }

        public ISyncLabourDownloadsRepository SyncLabourDownloads { get; }

        public ISyncRepairTypeDownloadsRepository SyncRepairTypeDownloads { get; }

        public ISyncRepositoryMediator SyncRepositoryMediator { get; }

        public ISyncRootCauseDownloadsRepository SyncRootCauseDownloads { get; }

        public ISyncSpareDownloadsRepository SyncSpareDownloads { get; }

        public ISyncTaskDownloadsRepository SyncTaskDownloads { get; }

        public ISyncWorkOrderDownloadDeletesRepository SyncWorkOrderDownloadDeletes { get; }

        public IUserProfileConnectionsRepository UserProfileConnections { get; }

        public IUserProfilesRepository UserProfiles { get; }

        public IWorkOrderRepository WorkOrders { get; }

        public IWorkTaskLabourRepository WorkTaskLabour { get; }

        public IWorkTasksRepository WorkTasks { get; }

        public IWorkTaskSparesRepository WorkTaskSpares { get; }

        public ISyncWorkOrderPreconfiguredReasonDownloadsRepository SyncWorkOrderPreconfiguredReasonDownloads { get; }

        public ISyncTypeOfWorkDownloadsRepository SyncTypeOfWorkDownloads { get; }

        public ISyncSystemOptionsApplicableWorkOrderStatusDownloadsRepository SyncSystemOptionsApplicableWorkOrderStatusDownloads { get; }

        public ITypeOfWorkRepository TypesOfWork { get; }

        public IProfilesRepository Profiles { get; }

        public ISyncRecordRepository SyncRecords { get; }

        public ISyncWorkOrderDowntimeDownloadsRepository SyncWorkOrderDowntimesDownloads { get; }

        public IWorkOrderDowntimesRepository WorkOrderDowntimes { get; }

        /// <summary>
        /// TimeLossReasons and SyncTimeLossReasonDownloads follow the same pairing as the other
        /// lookups: an entity repository plus a matching Sync...Downloads repository, each resolved
        /// separately.
        /// </summary>
        public ITimeLossReasonRepository TimeLossReasons { get; }

        public ISyncTimeLossReasonDownloadsRepository SyncTimeLossReasonDownloads { get; }
    }
}
