/*
 * Wires the work manager app's types into the dependency container. Load registers caches,
 * helpers, sync components, commands, lookup handlers, factories and background tasks directly,
 * and hands repositories, view models and services to three private helpers that write into the
 * same builder. Registrations use Register or RegisterSingleton, and are made by interface, by
 * concrete type for view models, or under a string name where several implementations share one
 * interface. Two name links tie the parts together: the document download manager resolves its
 * content handler by a name registered in RegisterServices, and document download services are
 * keyed by DocumentClassification values turned into strings.
 */
using System.Collections.ObjectModel;
using VelnoVel.CoreXp.Http;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Plugins.Auth;
using VelnoVel.Mobile.Plugins.Barcode;
using VelnoVel.Mobile.Plugins.Network;
using VelnoVel.Mobile.Plugins.Pdf;
using VelnoVel.Mobile.Plugins.SignaturePad;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Cache;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Common;
using VelnoVel.Mobile.WorkManager.Database;
using VelnoVel.Mobile.WorkManager.Factories;
using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Plugins;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Services;
using VelnoVel.Mobile.WorkManager.Sync;
using VelnoVel.Mobile.WorkManager.Tasks;
using VelnoVel.Mobile.WorkManager.ViewModels;
using VelnoVel.Mobile.WorkManager.WebApi;
using INetworkUtilities = VelnoVel.Mobile.WorkManager.Common.INetworkUtilities;
using NetworkUtilities = VelnoVel.Mobile.WorkManager.Common.NetworkUtilities;

namespace VelnoVel.Mobile.WorkManager
{
    /// <summary>
    /// Derives from IoCModuleBase and contributes registrations only through the overridden Load,
    /// which is split across the private helpers below.
    /// </summary>
    public class IoCSharedModule : IoCModuleBase
    {
        /// <summary>
        /// Builds the registrations in a fixed sequence: standalone entries first, then
        /// repositories, view models and services through helpers, then sync, commands, lookups,
        /// factories and tasks. Every call adds to the same builder, so the helpers return nothing
        /// and keep no state of their own.
        /// </summary>
        protected override void Load(IDependencyContainerBuilder builder)
        {
            builder.Register<IMxpAppSettingsDefaults, AppSettingsDefaults>();

            builder.Register<IBackgroundSyncTask, BackgroundSyncTask>();

            // Uses a factory lambda instead of a plain type mapping because
            // DocumentDownloadManager needs one specific ISaveServerDocumentContentHandler. Of the
            // two handlers registered under that interface in RegisterServices, this picks the
            // work order one by the name WorkOrderDocumentContentSave. The string must match that
            // RegisterByName call exactly; the shared document handler is not selected here.
            builder.RegisterSingleton<IDocumentDownloadManager>(
                ctx => new DocumentDownloadManager(ctx.ResolveByName<ISaveServerDocumentContentHandler>("WorkOrderDocumentContentSave")));
            builder.Register<IDocumentDownloadTask, DocumentDownloadTask>();
            builder.Register<IDocumentLauncher, DocumentLauncher>();

            builder.Register<ILocationHelper, LocationHelper>();
            builder.Register<IWorkOrderAttachmentsHelper, WorkOrderAttachmentsHelper>();

            // The three domain caches are RegisterSingleton entries, like the offline and
            // sync-record caches after them, while the helpers just above use Register.
            builder.RegisterSingleton<IWorkOrderCache, WorkOrderCache>();
            builder.RegisterSingleton<IWorkTasksCache, WorkTaskCache>();
            builder.RegisterSingleton<ISparesCache, SparesCache>();

            builder.RegisterSingleton<IOfflineCache, OfflineCache>();
            builder.RegisterSingleton<ISyncRecordsCache, SyncRecordsCache>();

            // The state bundle sits with the caches as a RegisterSingleton entry, while
            // permissions and network utilities use Register.
            builder.RegisterSingleton<IWorkManagerStateBundle, WorkManagerStateBundle>();
            builder.Register<IAppPermissions, AppPermissions>();
            // Binds the Common network utility types chosen by the using aliases at the top, not
            // any type of the same name from the plugin namespaces.
            builder.Register<INetworkUtilities, NetworkUtilities>();

            builder.RegisterSingleton<IActionLauncher, ActionLauncher>();

            // repositories
            RegisterRepositories(builder);

            // view models
            RegisterViewModels(builder);

            // services
            RegisterServices(builder);

            // synchronization
            builder.RegisterSingleton<ISyncMonitor, SyncMonitor>();
            // The two monitors use RegisterSingleton, while the sync services and retry settings
            // that follow use Register.
            builder.RegisterSingleton<ISyncEventsMonitor, SyncEventsMonitor>();
            builder.Register<IWorkOrderSyncService, WorkOrderSyncService>();
            builder.Register<IWorkOrderCreateSyncService, WorkOrderCreateSyncService>();
            builder.Register<ISyncRetrySettings, SyncRetrySettings>();

            // commands
            builder.Register<ICreateAndLaunchWorkOrderDocumentCommand, CreateAndLaunchWorkOrderDocumentCommand>();
            // Each command is one interface mapped to one class with Register, so consumers depend
            // on the I-prefixed interface and the class can be swapped here alone.
            builder.Register<ISubmitOrSignOffNavigationCommand, SubmitOrSignOffNavigationCommand>();
            builder.Register<ISubmitCommand, SubmitCommand>();
            builder.Register<ISyncServerDownloadsCommand, SyncServerDownloadsCommand>();
            builder.Register<IUndoOfflineChangesCommand, UndoOfflineChangesCommand>();
            builder.Register<IFetchOfflineChangesCommand, FetchOfflineChangesCommand>();
            builder.Register<IBuildOfflineChangesSummaryCommand, BuildOfflineChangesSummaryCommand>();
            builder.Register<ISaveWorkManagerStateCommand, SaveWorkManagerStateCommand>();
            builder.Register<ISwitchConnectionCommand, SwitchConnectionCommand>();
            builder.Register<ISaveUserProfileConnectionCommand, SaveUserProfileConnectionCommand>();
            builder.Register<IAssetLookupOnlineCommand, AssetLookupOnlineCommand>();
            builder.Register<IFetchFailureTypesCommand, FetchFailureTypesCommand>();
            builder.Register<IFetchRootCausesCommand, FetchRootCausesCommand>();
            builder.Register<IFetchRepairTypesCommand, FetchRepairTypesCommand>();
            builder.Register<IFetchFailuresCommand, FetchFailuresCommand>();
            builder.Register<ISaveWorkOrderDownloadsCommand, SaveWorkOrderDownloadsCommand>();
            builder.Register<IFetchAssetComponentsCommand, FetchAssetComponentsCommand>();
            builder.Register<ISaveLabourDownloadsCommand, SaveLabourDownloadsCommand>();
            builder.Register<IFetchAssetComponentInfoCommand, FetchAssetComponentInfoCommand>();
            builder.Register<IFetchWarehousesCommand, FetchWarehousesCommand>();
            builder.Register<IFetchStockItemsCommand, FetchStockItemsCommand>();
            builder.Register<IFetchCodedNonStockItemsCommand, FetchCodedNonStockItemsCommand>();
            builder.Register<IFetchAutoLoginTokenCommand, FetchAutoLoginTokenCommand>();
            builder.Register<IFetchUnitsOfMeasurementCommand, FetchUnitsOfMeasurementCommand>();
            builder.Register<IFetchSuppliersCommand, FetchSuppliersCommand>();
            builder.Register<ILookupPreconfiguredReasonsCommand, LookupPreconfiguredReasonsCommand>();
            builder.Register<IFetchTypesOfWorkCommand, FetchTypesOfWorkCommand>();
            builder.Register<IFetchStaffMemberCommand, FetchStaffMemberCommand>();

            // Changelog message creation and offline sync record processing are registered with
            // the commands but grouped apart from the fetch and save commands above.
            builder.Register<ICreateChangelogMessageCommand, CreateChangelogMessageCommand>();
            builder.Register<IProcessOfflineSyncRecordsCommand, ProcessOfflineSyncRecordsCommand>();

            // The downtime download save command and the time loss reason fetch go with the
            // downtime repositories and the time loss reason lookup handler registered elsewhere
            // in this module.
            builder.Register<ISaveWorkOrderDowntimesDownloadsCommand, SaveWorkOrderDowntimesDownloadsCommand>();
            builder.Register<IFetchTimeLossReasonsCommand, FetchTimeLossReasonsCommand>();

            // lookups
            builder.Register<IFailureTypeListLookupHandler, FailureTypeListLookupHandler>();
            // Each of these thirteen lookup handlers has a similarly named Fetch command above and
            // a lookup view model in RegisterViewModels; for example, failure types pair with
            // FetchFailureTypesCommand and FailureTypeLookupViewModel.
            builder.Register<IFailureListLookupHandler, FailureListLookupHandler>();
            builder.Register<IRootCauseListLookupHandler, RootCauseListLookupHandler>();
            builder.Register<IRepairTypeListLookupHandler, RepairTypeListLookupHandler>();
            builder.Register<IAssetComponentListLookupHandler, AssetComponentListLookupHandler>();
            builder.Register<IWarehouseListLookupHandler, WarehouseListLookupHandler>();
            builder.Register<ISupplierListLookupHandler, SupplierListLookupHandler>();
            builder.Register<IStockItemListLookupHandler, StockItemListLookupHandler>();
            builder.Register<ICodedNonStockItemListLookupHandler, CodedNonStockItemListLookupHandler>();
            builder.Register<IUnitOfMeasurementListLookupHandler, UnitOfMeasurementListLookupHandler>();
            builder.Register<ITypeOfWorkListLookupHandler, TypeOfWorkListLookupHandler>();
            builder.Register<IStaffMemberListLookupHandler, StaffMemberListLookupHandler>();
            builder.Register<ITimeLossReasonListLookupHandler, TimeLossReasonListLookupHandler>();

            // factories
            builder.Register<IItemViewModelFactory<WorkTasksFactoryContext, ObservableCollection<TaskItemViewModel>>, 
                WorkTasksFactory>();

            // The designer factory is closed over WorkManagerProfile, so it is resolved by asking
            // for IDesignerFactory<WorkManagerProfile>. The tasks factory above is likewise keyed
            // by its full generic pair of context type and output collection.
            builder.Register<IDesignerFactory<WorkManagerProfile>, WorkManagerDesignerFactory>();

            // tasks
            builder.Register<IApplicationBackgroundTask<CompleteWorkTasksBackgroundTaskContext>, 
                CompleteWorkTasksBackgroundTask>();
            // The background tasks share one generic interface, IApplicationBackgroundTask<T>, and
            // the context type picks the implementation: asking for
            // IApplicationBackgroundTask<ApproveTaskSparesBackgroundTaskContext> yields
            // ApproveTaskSparesBackgroundTask. A new task therefore needs its own context type to
            // be told apart by this scheme.
            builder.Register<IApplicationBackgroundTask<ApproveTaskSparesBackgroundTaskContext>, 
                ApproveTaskSparesBackgroundTask>();
            builder.Register<IApplicationBackgroundTask<IssueTaskSparesBackgroundTaskContext>, 
                IssueTaskSparesBackgroundTask>();
        }

        /// <summary>
        /// Registers database setup and migration, the offline and file stores, the domain and sync
        /// download repositories, and one conflict handler per synced record type. The data-facing
        /// types are split between Register and RegisterSingleton.
        /// </summary>
        private void RegisterRepositories(IDependencyContainerBuilder builder)
        {
            // The five database lifecycle types, setup, migration, data migration registry,
            // creation and migration repository, are all Register entries.
            builder.Register<IDatabaseSetup, DatabaseSetup>();
            builder.Register<IDatabaseMigration, DatabaseMigration>();
            builder.Register<IDataMigrationRegistry, DataMigrationRegistry>();
            builder.Register<IDatabaseCreation, DatabaseCreation>();
            builder.Register<IDatabaseMigrationRepository, DatabaseMigrationRepository>();
            // The offline store and file repository are the only RegisterSingleton entries before
            // the work tasks helper.
            builder.RegisterSingleton<IOfflineStore, OfflineStore>();
            builder.RegisterSingleton<IFileRepository, FileRepository>();
            // The work order, reference data, document and sync download repositories below use
            // Register, while the lookup, labour, spare, profile and sync record repositories
            // further down use RegisterSingleton.
            builder.Register<IWorkOrderRepository, WorkOrderRepository>();
            builder.Register<IReferenceDataRepository, ReferenceDataRepository>();
            builder.Register<IDocumentsRepository, DocumentsRepository>();
            builder.Register<IChangeLogRepository, ChangeLogRepository>();
            builder.Register<ISettingsRepository, SettingsRepository>();
            builder.Register<IWorkOrderErrorsRepository, WorkOrderErrorsRepository>();
            builder.Register<ISyncRepositoryMediator, SyncRepositoryMediator>();
            builder.Register<IWorkTasksRepository, WorkTasksRepository>();
            // Sync download repositories come per entity (work order saves and deletes, labour,
            // spares, tasks, documents, downtimes), mirroring the conflict handler list at the end
            // of this method.
            builder.Register<ISyncWorkOrderDownloadSavesRepository, SyncWorkOrderDownloadSavesRepository>();
            builder.Register<ISyncWorkOrderDownloadDeletesRepository, SyncWorkOrderDownloadDeletesRepository>();
            builder.Register<ISyncLabourDownloadsRepository, SyncLabourDownloadsRepository>();
            builder.Register<ISyncSpareDownloadsRepository, SyncSpareDownloadsRepository>();
            builder.Register<ISyncTaskDownloadsRepository, SyncTaskDownloadsRepository>();
            builder.Register<ISyncDocumentDownloadsRepository, SyncDocumentDownloadsRepository>();
            builder.Register<IWorkOrderDowntimesRepository, WorkOrderDowntimesRepository>();
            builder.Register<ISyncWorkOrderDowntimeDownloadsRepository, SyncWorkOrderDowntimeDownloadsRepository>();

            builder.RegisterSingleton<IWorkTasksHelper, WorkTasksHelper>();

            builder.RegisterSingleton<IWorkTaskLabourRepository, WorkTaskLabourRepository>();
            builder.RegisterSingleton<IWorkTaskSparesRepository, WorkTaskSparesRepository>();
            builder.RegisterSingleton<IStaffMemberRepository, StaffMemberRepository>();
            builder.RegisterSingleton<IUserProfilesRepository, UserProfilesRepository>();
            builder.RegisterSingleton<IUserProfileConnectionsRepository, UserProfileConnectionsRepository>();
            // Several implementation names add a Lookup prefix that the interface lacks, for
            // example SyncLookupFailureTypeDownloadsRepository behind
            // ISyncFailureTypeDownloadsRepository. Consumers use the interface name, so trace
            // behaviour through the implementation named here.
            builder.RegisterSingleton<ISyncFailureTypeDownloadsRepository, SyncLookupFailureTypeDownloadsRepository>();
            builder.RegisterSingleton<ISyncFailureDownloadsRepository, SyncLookupFailureDownloadsRepository>();
            builder.RegisterSingleton<ISyncRepairTypeDownloadsRepository, SyncLookupRepairTypeDownloadsRepository>();
            builder.RegisterSingleton<ISyncRootCauseDownloadsRepository, SyncLookupRootCauseDownloadsRepository>();
            builder.RegisterSingleton<ISyncStaffMemberDownloadsRepository, SyncLookupStaffMemberDownloadsRepository>();
            builder.RegisterSingleton<IFailureTypeRepository, LookupFailureTypeRepository>();
            builder.RegisterSingleton<IFailureRepository, LookupFailureRepository>();
            builder.RegisterSingleton<IRepairTypeRepository, LookupRepairTypeRepository>();
            builder.RegisterSingleton<IRootCauseRepository, LookupRootCauseRepository>();
            builder.RegisterSingleton<ISyncWorkOrderPreconfiguredReasonDownloadsRepository, SyncLookupWorkOrderPreconfiguredReasonDownloadsRepository>();
            builder.RegisterSingleton<IWorkOrderPreconfiguredReasonsRepository, WorkOrderPreconfiguredReasonsRepository>();
            builder.RegisterSingleton<ISyncTypeOfWorkDownloadsRepository, SyncLookupTypeOfWorkDownloadsRepository>();
            builder.RegisterSingleton<ISyncSystemOptionsApplicableWorkOrderStatusDownloadsRepository, SyncSystemOptionsApplicableWorkOrderStatusDownloadsRepository>();
            builder.RegisterSingleton<ITypeOfWorkRepository, TypeOfWorkRepository>();
            builder.RegisterSingleton<IProfilesRepository, ProfilesRepository>();
            builder.RegisterSingleton<ISyncRecordRepository, SyncRecordRepository>();
            builder.RegisterSingleton<ITimeLossReasonRepository, LookupTimeLossReasonRepository>();
            builder.RegisterSingleton<ISyncTimeLossReasonDownloadsRepository, SyncLookupTimeLossReasonDownloadsRepository>();

            // Conflict handlers exist for six record types: work order, task, task spare, task
            // labour, document and downtime. Each has its own interface rather than a shared
            // generic one, so a new synced type needs a new interface as well as a handler.
            builder.Register<ISyncRecordConflictHandlerForWorkOrder, SyncRecordConflictHandlerForWorkOrder>();
            builder.Register<ISyncRecordConflictHandlerForWorkTask, SyncRecordConflictHandlerForWorkTask>();
            builder.Register<ISyncRecordConflictHandlerForWorkTaskSpare, SyncRecordConflictHandlerForWorkTaskSpare>();
            builder.Register<ISyncRecordConflictHandlerForWorkTaskLabour, SyncRecordConflictHandlerForWorkTaskLabour>();
            builder.Register<ISyncRecordConflictHandlerForWorkOrderDocument, SyncRecordConflictHandlerForWorkOrderDocument>();
            builder.Register<ISyncRecordConflictHandlerForWorkOrderDowntime, SyncRecordConflictHandlerForWorkOrderDowntime>();
        }

        /// <summary>
        /// Registers hypermedia, the named content handlers, the feedback, lookup, file, settings
        /// and identity services, and the document download services keyed by classification.
        /// </summary>
        private void RegisterServices(IDependencyContainerBuilder builder)
        {
            builder.RegisterSingleton<IAppHypermedia, AppHypermedia>();

            // Two handlers share ISaveServerDocumentContentHandler and differ only by name. The
            // work order name is the one DocumentDownloadManager asks for in Load, while
            // SharedDocumentContentSave is there for consumers that resolve it by that name.
            builder.RegisterByName<ISaveServerDocumentContentHandler, WorkOrderDocumentServerSaveContentHandler>(
                "WorkOrderDocumentContentSave");
            builder.RegisterByName<ISaveServerDocumentContentHandler, SharedDocumentServerSaveContentHandler>(
                "SharedDocumentContentSave");

            builder.RegisterSingleton<IExpressFeedbackService, ExpressFeedbackService>();
            builder.Register<IOnlineLookupService, OnlineLookupService>();
            builder.RegisterSingleton<IRecordFileService, RecordFileService>();
            builder.RegisterSingleton<ISettingsService, SettingsService>();
            builder.RegisterSingleton<IIdentityService, IdentityService>();
            // Download services are named by the enum value's ToString, so
            // DocumentClassification.DocumentLink maps to the name "DocumentLink" and to
            // RecordFileService. A consumer holding a classification finds its service with the
            // same ToString, so renaming an enum member changes the key and breaks the lookup for
            // it.
            builder.RegisterByName<IDocumentDownloadService, RecordFileService>(
                DocumentClassification.DocumentLink.ToString());
            // ExpressFeedbackService serves both Attachment and Signoff, so two names point at the
            // same class. A classification with no RegisterByName line here has no named download
            // service.
            builder.RegisterByName<IDocumentDownloadService, ExpressFeedbackService>(
                DocumentClassification.Attachment.ToString());
            builder.RegisterByName<IDocumentDownloadService, ExpressFeedbackService>(
                DocumentClassification.Signoff.ToString());
        }

        /// <summary>
        /// Registers each view model under its own concrete type with RegisterSelf, so they are
        /// resolved by class rather than by interface.
        /// </summary>
        private void RegisterViewModels(IDependencyContainerBuilder builder)
        {
            builder.RegisterSelf<MainViewModel>();
            builder.RegisterSelf<SettingsViewModel>();
            builder.RegisterSelf<HelpViewModel>();
            builder.RegisterSelf<WorkOrderCollectionViewModel>();
            builder.RegisterSelf<ContactDetailsViewModel>();
            builder.RegisterSelf<DetailsViewModel>();
            builder.RegisterSelf<SignOffViewModel>();
            builder.RegisterSelf<DocumentsViewModel>();
            builder.RegisterSelf<SharedDocumentsViewModel>();
            builder.RegisterSelf<SharedDocumentsLookupViewModel>();
            builder.RegisterSelf<AssetPathViewModel>();
            builder.RegisterSelf<WorkOrderLabourViewModel>();
            builder.RegisterSelf<LabourDetailViewModel>();
            builder.RegisterSelf<LabourStaffLookupViewModel>();
            builder.RegisterSelf<TasksViewModel>();
            builder.RegisterSelf<TasksDetailViewModel>();
            builder.RegisterSelf<SparesViewModel>();
            builder.RegisterSelf<SpareDetailViewModel>();
            builder.RegisterSelf<WorkOrderErrorsViewModel>();
            builder.RegisterSelf<AssetScanViewModel>();
            builder.RegisterSelf<BarcodeScanViewModel>();
            builder.RegisterSelf<WorkOrderFeedbackViewModel>();
            builder.RegisterSelf<UserProfileViewModel>();
            builder.RegisterSelf<UserProfileConnectionViewModel>();
            builder.RegisterSelf<UserProfileConnectionListViewModel>();
            builder.RegisterSelf<WorkOrderCreateViewModel>();
            builder.RegisterSelf<AssetLookupViewModel>();
            builder.RegisterSelf<AssetLookupSearchViewModel>();
            builder.RegisterSelf<SoundRecordViewModel>();
            builder.RegisterSelf<FailureAnalysisViewModel>();
            builder.RegisterSelf<FailureTypeLookupViewModel>();
            builder.RegisterSelf<FailureLookupViewModel>();
            builder.RegisterSelf<RootCauseLookupViewModel>();
            builder.RegisterSelf<RepairTypeLookupViewModel>();
            builder.RegisterSelf<WorkOrderMobileStatusViewModel>();
            builder.RegisterSelf<AssetComponentLookupViewModel>();
            builder.RegisterSelf<AssetComponentInfoViewModel>();
            builder.RegisterSelf<WarehouseLookupViewModel>();
            builder.RegisterSelf<SupplierLookupViewModel>();
            builder.RegisterSelf<StockItemLookupViewModel>();
            builder.RegisterSelf<CodedNonStockItemLookupViewModel>();
            // Three wizard view models cover stock items, coded non-stock items and direct
            // purchase items. Only the first two have matching lookup handlers and fetch commands
            // in this module.
            builder.RegisterSelf<StockItemWizardViewModel>();
            builder.RegisterSelf<CodedNonStockItemWizardViewModel>();
            builder.RegisterSelf<DirectPurchaseItemWizardViewModel>();
            builder.RegisterSelf<UnitOfMeasurementLookupViewModel>();
            builder.RegisterSelf<TypeOfWorkLookupViewModel>();
            builder.RegisterSelf<SortingGroupingViewModel>();
            builder.RegisterSelf<LoginViewModel>();
            builder.RegisterSelf<MandatoryDocumentsViewModel>();
            builder.RegisterSelf<WorkOrderDowntimesViewModel>();
            builder.RegisterSelf<WorkOrderDowntimeDetailViewModel>();
            builder.RegisterSelf<TimeLossReasonLookupViewModel>();
            builder.RegisterSelf<StaffMemberLookupViewModel>();
        }
    }
}
