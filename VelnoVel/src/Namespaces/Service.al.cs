/*
 * Defines one public string constant per service, each a namespace URI built from a shared root, a
 * module segment such as AssetRegister or Financials, and a resource segment. The class is static
 * and holds only constants, so it has no state, no methods and no required order of calls; callers
 * read values as Service.Name. Import, Mobile and Notifications entries follow path shapes noted
 * where they appear. Because each member is a const, its value is compiled into every assembly
 * that reads it, so a changed value reaches a caller only once that caller is rebuilt.
 */
namespace VelnoVel.Namespaces
{
	
	/// <summary>
	/// Common runtime namespaces and schemas
	/// </summary>
	public static class Service
	{
		/// <summary>
		/// Most import entries take their partner's value and put Import in front of the last
		/// segment, keeping the same module: the entry below ends in AcquisitionStatuses and this
		/// one in ImportAcquisitionStatuses. The pattern has exceptions. SiteImportService ends in
		/// the singular ImportSite, while SiteService ends in Sites, so copy each value exactly
		/// instead of deriving it from its partner.
		/// </summary>
		public const string AcquisitionStatusImportService = "http://schemas.vendor.example/synedex/AssetRegister/ImportAcquisitionStatuses";
		public const string AcquisitionStatusService = "http://schemas.vendor.example/synedex/AssetRegister/AcquisitionStatuses";
		public const string AcquisitionTypeImportService = "http://schemas.vendor.example/synedex/AssetRegister/ImportAcquisitionTypes";
		public const string AcquisitionTypeService = "http://schemas.vendor.example/synedex/AssetRegister/AcquisitionTypes";
		/// <summary>
		/// The segment after "synedex" names the module the service belongs to, such as
		/// AnalysisAndMonitoring here or AssetRegister above. Keep a new entry under the module the
		/// server puts it in, not the one its name suggests.
		/// </summary>
		public const string AlarmService = "http://schemas.vendor.example/synedex/AnalysisAndMonitoring/Alarms";
		public const string AlarmTypeService = "http://schemas.vendor.example/synedex/AnalysisAndMonitoring/AlarmTypes";
		/// <summary>
		/// This entry sits in AssetRegister, while AssetScenarioService and
		/// AssetScenarioImportService sit in AssetCarePlan, so the module of a batch entry can't be
		/// taken from the entity it updates.
		/// </summary>
		public const string AssetBatchScenarioUpdateService = "http://schemas.vendor.example/synedex/AssetRegister/AssetBatchScenarioUpdates";
		/// <summary>
		/// The value of AssetComponentService, declared just below, is a prefix of this one,
		/// because AssetComponent is followed directly by BatchUpdates; the AssetTypeComponent and
		/// AssetTypeRegular pairs have the same shape. A test that only checks whether a string
		/// starts with the shorter value also matches the batch entry, unless it also requires a
		/// slash or the end of the string right after it.
		/// </summary>
		public const string AssetComponentBatchUpdateService = "http://schemas.vendor.example/synedex/AssetRegister/AssetComponentBatchUpdates";
		public const string AssetComponentImportService = "http://schemas.vendor.example/synedex/AssetRegister/ImportAssetComponent";
		public const string AssetComponentService = "http://schemas.vendor.example/synedex/AssetRegister/AssetComponent";
		/// <summary>
		/// The last segment is AssetDevelopmentStatus rather than a form of the constant's name,
		/// and AssetTypeDevelopmentService ends in AssetTypeDevelopmentStatus the same way, so
		/// neither value can be rebuilt from its name.
		/// </summary>
		public const string AssetDevelopmentService = "http://schemas.vendor.example/synedex/AssetRegister/AssetDevelopmentStatus";
		public const string AssetImportService = "http://schemas.vendor.example/synedex/AssetRegister/ImportAssets";
		public const string AssetImportanceImportService = "http://schemas.vendor.example/synedex/AssetRegister/ImportAssetImportances";
		public const string AssetImportanceService = "http://schemas.vendor.example/synedex/AssetRegister/AssetImportances";
		public const string AssetOptionCategoryImportService = "http://schemas.vendor.example/synedex/AssetRegister/ImportAssetOptionCategories";
		public const string AssetOptionCategoryService = "http://schemas.vendor.example/synedex/AssetRegister/AssetOptionCategories";
		public const string AssetOptionImportService = "http://schemas.vendor.example/synedex/AssetRegister/ImportAssetOptions";
		public const string AssetOptionService = "http://schemas.vendor.example/synedex/AssetRegister/AssetOptions";
		/// <summary>
		/// The value is the AssetRegister module path with no resource segment after it. It is
		/// therefore a prefix of every AssetRegister entry, and a starts-with test against it
		/// matches all of them, not just this one.
		/// </summary>
		public const string AssetRegisterCopyService = "http://schemas.vendor.example/synedex/AssetRegister";
		public const string AssetRuleImportService = "http://schemas.vendor.example/synedex/AssetRegister/ImportAssetRules";
		public const string AssetRuleService = "http://schemas.vendor.example/synedex/AssetRegister/AssetRules";
		/// <summary>
		/// This pair is named like the AssetRegister entries around it but uses the AssetCarePlan
		/// module segment; alphabetical order of the names mixes modules, so group entries by the
		/// module segment of the value.
		/// </summary>
		public const string AssetScenarioImportService = "http://schemas.vendor.example/synedex/AssetCarePlan/ImportAssetScenarios";
		public const string AssetScenarioService = "http://schemas.vendor.example/synedex/AssetCarePlan/AssetScenarios";
		public const string AssetService = "http://schemas.vendor.example/synedex/AssetRegister/Assets";
		public const string AssetSynchronisationService = "http://schemas.vendor.example/synedex/AssetRegister/AssetSynchronisation";
		public const string AssetTaskBatchService = "http://schemas.vendor.example/synedex/AssetRegister/AssetTaskBatches";
		public const string AssetTaskImportService = "http://schemas.vendor.example/synedex/AssetRegister/ImportAssetTasks";
		public const string AssetTaskLabourBatchService = "http://schemas.vendor.example/synedex/AssetRegister/AssetTaskLabourBatches";
		/// <summary>
		/// This last segment ends in Service, unlike neighbours such as AssetTaskBatches and
		/// AssetTaskLabourBatches; RecordLauncherService and ServiceLevelAgreementService also end
		/// in Service.
		/// </summary>
		public const string AssetTaskService = "http://schemas.vendor.example/synedex/AssetRegister/AssetTaskService";
		public const string AssetTypeComponentBatchUpdateService = "http://schemas.vendor.example/synedex/AssetRegister/AssetTypeComponentBatchUpdates";
		public const string AssetTypeComponentImportService = "http://schemas.vendor.example/synedex/AssetRegister/ImportAssetTypeComponent";
		public const string AssetTypeComponentService = "http://schemas.vendor.example/synedex/AssetRegister/AssetTypeComponent";
		public const string AssetTypeDevelopmentService = "http://schemas.vendor.example/synedex/AssetRegister/AssetTypeDevelopmentStatus";
		public const string AssetTypeFolderImportService = "http://schemas.vendor.example/synedex/AssetRegister/ImportAssetTypeFolder";
		public const string AssetTypeFolderService = "http://schemas.vendor.example/synedex/AssetRegister/AssetTypeFolder";
		public const string AssetTypeMsiImportService = "http://schemas.vendor.example/synedex/AssetRegister/ImportAssetTypeMsi";
		public const string AssetTypeMsiService = "http://schemas.vendor.example/synedex/AssetRegister/AssetTypeMsi";
		public const string AssetTypeRegularBatchUpdateService = "http://schemas.vendor.example/synedex/AssetRegister/AssetTypeRegularBatchUpdates";
		public const string AssetTypeRegularImportService = "http://schemas.vendor.example/synedex/AssetRegister/ImportAssetTypeRegular";
		public const string AssetTypeRegularService = "http://schemas.vendor.example/synedex/AssetRegister/AssetTypeRegular";
		public const string AssetTypeTaskImportService = "http://schemas.vendor.example/synedex/AssetRegister/ImportAssetTypeTasks";
		public const string AssetTypeTaskService = "http://schemas.vendor.example/synedex/AssetRegister/AssetTypeTasks";
		public const string AssetTypeTaskTypeTaskBatchOperationService = "http://schemas.vendor.example/synedex/AssetRegister/AssetTypeTaskTypeTaskBatchOperations";
		/// <summary>
		/// Attribute definitions use SharedConfiguration, like StandardAttributeService and its
		/// import, while the two attribute value entries below use Common.
		/// </summary>
		public const string AttributeService = "http://schemas.vendor.example/synedex/SharedConfiguration/Attributes";
		public const string AttributeValueDetailService = "http://schemas.vendor.example/synedex/Common/DocumentLinks";
		public const string AttributeValueImportService = "http://schemas.vendor.example/synedex/Common/AttributeValues";
		public const string BackgroundTaskService = "http://schemas.vendor.example/synedex/AnalysisAndMonitoring/BackgroundTasks";
		/// <summary>
		/// This entry is a sibling of BackgroundTaskService rather than a path beneath it: its last
		/// segment is ScheduledBackgroundTasks, so BackgroundTaskService's value is not a prefix of
		/// it, and a starts-with test on that value does not match this one.
		/// </summary>
		public const string ScheduledBackgroundTaskService = "http://schemas.vendor.example/synedex/AnalysisAndMonitoring/ScheduledBackgroundTasks";
		public const string BudgetService = "http://schemas.vendor.example/synedex/Financials/Budgets";
		public const string BudgetTemplateService = "http://schemas.vendor.example/synedex/Financials/BudgetTemplates";
		public const string CalendarImportService = "http://schemas.vendor.example/synedex/AssetCarePlan/ImportCalendars";
		public const string CalendarService = "http://schemas.vendor.example/synedex/AssetCarePlan/Calendars";
		public const string CategoryService = "http://schemas.vendor.example/synedex/MaterialManager/Categories";
		public const string ChangeIsActiveService = "http://schemas.vendor.example/synedex/Common/ChangeIsActive";
		/// <summary>
		/// The value ends in the singular ChangeLog although the constant's name is plural; a
		/// comparison sees only the value, so match against the value, not the name.
		/// </summary>
		public const string ChangeLogsService = "http://schemas.vendor.example/synedex/Common/ChangeLog";
		public const string RecordLauncherService = "http://schemas.vendor.example/synedex/Common/RecordLauncherService";
		/// <summary>
		/// ChangeStatusAndQueues here and PurchaseChangeStatusAndQueues further down both use
		/// Common, while the two requisition variants use MaterialManager, so entries for the same
		/// kind of operation can carry different module segments.
		/// </summary>
		public const string ChangeStatusAndQueueService = "http://schemas.vendor.example/synedex/Common/ChangeStatusAndQueues";
		public const string ClassificationImportService = "http://schemas.vendor.example/synedex/SharedConfiguration/ImportClassifications";
		public const string ClassificationService = "http://schemas.vendor.example/synedex/SharedConfiguration/Classifications";
		public const string CommodityImportService = "http://schemas.vendor.example/synedex/MaterialManager/ImportCommodities";
		public const string CommodityService = "http://schemas.vendor.example/synedex/MaterialManager/Commodities";
		public const string CompareService = "http://schemas.vendor.example/synedex/AssetRegister/Compare";
		public const string CompetencyImportService = "http://schemas.vendor.example/synedex/Staff/ImportCompetencies";
		public const string CompetencyService = "http://schemas.vendor.example/synedex/Staff/Competencies";
		public const string ConsequenceCategoryImportService = "http://schemas.vendor.example/synedex/AssetCarePlan/ImportConsequenceCategories";
		public const string ConsequenceCategoryService = "http://schemas.vendor.example/synedex/AssetCarePlan/ConsequenceCategories";
		public const string ConsequenceImportService = "http://schemas.vendor.example/synedex/AssetCarePlan/ImportConsequences";
		public const string ConsequenceService = "http://schemas.vendor.example/synedex/AssetCarePlan/Consequences";
		public const string CostCentreImportService = "http://schemas.vendor.example/synedex/Financials/ImportCostCentres";
		public const string CostCentreService = "http://schemas.vendor.example/synedex/Financials/CostCentres";
		public const string CostCentreTypeImportService = "http://schemas.vendor.example/synedex/Financials/ImportCostCentreTypes";
		public const string CostCentreTypeService = "http://schemas.vendor.example/synedex/Financials/CostCentreTypes";
		public const string CostElementImportService = "http://schemas.vendor.example/synedex/Financials/ImportCostElements";
		public const string CostElementService = "http://schemas.vendor.example/synedex/Financials/CostElements";
		public const string CreditNoteService = "http://schemas.vendor.example/synedex/MaterialManager/CreditNotes";
		public const string CriticalityAnalysisFilterService = "http://schemas.vendor.example/synedex/AssetCarePlan/CriticalityAnalysisFilters";
		public const string CriticalityAnalysisService = "http://schemas.vendor.example/synedex/AssetCarePlan/CriticalityAnalyses";
		public const string CriticalityModelImportService = "http://schemas.vendor.example/synedex/AssetCarePlan/ImportCriticalityModels";
		public const string CriticalityModelService = "http://schemas.vendor.example/synedex/AssetCarePlan/CriticalityModels";
		public const string CriticalityValueService = "http://schemas.vendor.example/synedex/AssetCarePlan/CriticalityValues";
		public const string CurrencyImportService = "http://schemas.vendor.example/synedex/Financials/ImportCurrencies";
		public const string CurrencyRateImportService = "http://schemas.vendor.example/synedex/Financials/ImportCurrencyRates";
		public const string CurrencyRateService = "http://schemas.vendor.example/synedex/Financials/CurrencyRates";
		public const string CurrencyService = "http://schemas.vendor.example/synedex/Financials/Currencies";
		/// <summary>
		/// DataDictionary sits directly under the root with no module segment. Code that expects a
		/// module and a resource after the root finds a single segment here, as it does for
		/// MobileSync and the AssetRegister copy entry.
		/// </summary>
		public const string DataDictionaryService = "http://schemas.vendor.example/synedex/DataDictionary";
		public const string DataIntegrationService = "http://schemas.vendor.example/synedex/System/DataIntegration";
		/// <summary>
		/// This value is a prefix of DataIntegrationService's value on the line above, because Data
		/// is followed directly by Integration. LogService's value is likewise a prefix of
		/// LogonService's and MobileLogonService's. A check that only tests starts-with against
		/// this value also accepts the integration service; requiring a slash or the end of the
		/// string after it separates them.
		/// </summary>
		public const string DataService = "http://schemas.vendor.example/synedex/System/Data";
		public const string DiagnosticsService = "http://schemas.vendor.example/synedex/System/Diagnostics";
		public const string ProfilerService = "http://schemas.vendor.example/synedex/System/Profiler";
		public const string DocumentLinkImportService = "http://schemas.vendor.example/synedex/Common/ImportDocumentLinks";
		public const string DocumentLinkService = "http://schemas.vendor.example/synedex/Common/DocumentLinks";
		public const string DocumentService = "http://schemas.vendor.example/synedex/SharedConfiguration/Documents";
		/// <summary>
		/// Its import counterpart, LogSheetImportService, is declared at the end of the class. The
		/// entries are not kept in strict alphabetical order, so look members up by name rather
		/// than by position.
		/// </summary>
		public const string LogSheetService = "http://schemas.vendor.example/synedex/PerformanceManager/LogSheets";
		public const string AvailabilityLossCategoryService = "http://schemas.vendor.example/synedex/PerformanceManager/AvailabilityLossCategories";
		public const string AvailabilityLossReasonService = "http://schemas.vendor.example/synedex/PerformanceManager/AvailabilityLossReasons";
		public const string AvailabilityLossTypeService = "http://schemas.vendor.example/synedex/PerformanceManager/AvailabilityLossTypes";
		public const string PerformanceLossReasonService = "http://schemas.vendor.example/synedex/PerformanceManager/PerformanceLossReasons";
		public const string QualityLossReasonService = "http://schemas.vendor.example/synedex/PerformanceManager/QualityLossReasons";
		public const string ProductionBatchService = "http://schemas.vendor.example/synedex/PerformanceManager/ProductionBatches";
		public const string ProductService = "http://schemas.vendor.example/synedex/PerformanceManager/Products";
		public const string ShiftService = "http://schemas.vendor.example/synedex/PerformanceManager/Shifts";
		public const string ShiftSetService = "http://schemas.vendor.example/synedex/PerformanceManager/ShiftSets";
		public const string UserListService = "http://schemas.vendor.example/synedex/PerformanceManager/UserLists";
		public const string DuplicateWorkOrderTasksService = "http://schemas.vendor.example/synedex/MaintenanceManager/DuplicateWorkOrderTasks";
		public const string EmailService = "http://schemas.vendor.example/synedex/Common/Email";
		public const string EventImportService = "http://schemas.vendor.example/synedex/AssetCarePlan/ImportEvents";
		public const string EventService = "http://schemas.vendor.example/synedex/AssetCarePlan/Events";
		public const string ExportService = "http://schemas.vendor.example/synedex/Common/Export";
		public const string FailureImportService = "http://schemas.vendor.example/synedex/AssetCarePlan/ImportFailures";
		public const string FailureService = "http://schemas.vendor.example/synedex/AssetCarePlan/Failures";
		public const string FailureTypeImportService = "http://schemas.vendor.example/synedex/AssetCarePlan/ImportFailureTypes";
		public const string FailureTypeService = "http://schemas.vendor.example/synedex/AssetCarePlan/FailureTypes";
		public const string FinancialYearService = "http://schemas.vendor.example/synedex/Financials/FinancialYears";
		public const string GeneralLedgerCodeImportService = "http://schemas.vendor.example/synedex/Financials/ImportGeneralLedgerCodes";
		public const string GeneralLedgerCodeService = "http://schemas.vendor.example/synedex/Financials/GeneralLedgerCodes";
		/// <summary>
		/// The value ends in GetCurrencyRate under Common; the Manager part of the constant's name
		/// does not appear in it.
		/// </summary>
		public const string GetCurrencyRateManagerService = "http://schemas.vendor.example/synedex/Common/GetCurrencyRate";
		/// <summary>
		/// This value is a prefix of DocumentLinkImportService's value, since Import is followed
		/// directly by DocumentLinks in the same Common module, so a bare starts-with test against
		/// it also matches that entry.
		/// </summary>
		public const string ImportService = "http://schemas.vendor.example/synedex/Common/Import";
		public const string IssuesAndReturnsWorkOrderService = "http://schemas.vendor.example/synedex/MaterialManager/IssuesAndReturnsWorkOrders";
		public const string LocationImportService = "http://schemas.vendor.example/synedex/AssetRegister/ImportLocations";
		public const string LocationService = "http://schemas.vendor.example/synedex/AssetRegister/Locations";
		public const string LogService = "http://schemas.vendor.example/synedex/System/Log";
		public const string LogonService = "http://schemas.vendor.example/synedex/System/Logon";
		public const string MeterFuelTypeImportService = "http://schemas.vendor.example/synedex/AssetCarePlan/ImportMeterFuelTypes";
		public const string MeterFuelTypeService = "http://schemas.vendor.example/synedex/AssetCarePlan/MeterFuelTypes";
		public const string MeterImportService = "http://schemas.vendor.example/synedex/AssetCarePlan/ImportMeters";
		public const string MeterReadingImportService = "http://schemas.vendor.example/synedex/AssetCarePlan/ImportMeterReadings";
		public const string MeterReadingService = "http://schemas.vendor.example/synedex/AssetCarePlan/MeterReadings";
		public const string MeterResetService = "http://schemas.vendor.example/synedex/AssetCarePlan/MetersReset";
		/// <summary>
		/// This value is a prefix of MeterResetService's and MetersChangeDailyRateService's values,
		/// whose last segments begin with Meters, so a starts-with test against it matches all
		/// three. MeterReadings and MeterFuelTypes are not matched, because Meter is followed there
		/// by a letter other than s.
		/// </summary>
		public const string MeterService = "http://schemas.vendor.example/synedex/AssetCarePlan/Meters";
		public const string MetersChangeDailyRateService = "http://schemas.vendor.example/synedex/AssetCarePlan/MetersChangeDailyRates";
		/// <summary>
		/// Every Mobile entry except MobileSyncService is an existing service's value with /Mobile
		/// appended. This one is LogonService's value plus /Mobile, and the profile, report,
		/// standard phrase, tree view, work order, document, asset and section entries follow the
		/// same rule. A starts-with test against a base value therefore also matches its Mobile
		/// variant, while an exact comparison keeps them apart.
		/// </summary>
		public const string MobileLogonService = "http://schemas.vendor.example/synedex/System/Logon/Mobile";
		public const string MobileProfileService = "http://schemas.vendor.example/synedex/Profiles/Profile/Mobile";
		public const string MobileReportService = "http://schemas.vendor.example/synedex/AnalysisAndMonitoring/Reports/Mobile";
		public const string MobileStandardPhraseService = "http://schemas.vendor.example/synedex/SharedConfiguration/StandardPhrases/Mobile";
		/// <summary>
		/// Unlike the other Mobile entries, this value is not another entry's value plus /Mobile;
		/// it sits directly under the root.
		/// </summary>
		public const string MobileSyncService = "http://schemas.vendor.example/synedex/MobileSync";
		public const string MobileTreeViewService = "http://schemas.vendor.example/synedex/TreeViews/TreeView/Mobile";
		public const string MobileWorkOrderService = "http://schemas.vendor.example/synedex/MaintenanceManager/WorkOrders/Mobile";
		public const string MobileDocumentService = "http://schemas.vendor.example/synedex/SharedConfiguration/Documents/Mobile";
		public const string MobileAssetService = "http://schemas.vendor.example/synedex/AssetRegister/Assets/Mobile";
		public const string MobileSectionService = "http://schemas.vendor.example/synedex/Staff/Sections/Mobile";
		public const string MonitoringPointImportService = "http://schemas.vendor.example/synedex/MaintenanceManager/ImportMonitoringPoint";
		public const string MonitoringPointReadingImportService = "http://schemas.vendor.example/synedex/MaintenanceManager/ImportMonitoringPointReading";
		public const string MonitoringPointReadingService = "http://schemas.vendor.example/synedex/MaintenanceManager/MonitoringPointReading";
		/// <summary>
		/// This value is a prefix of the MonitoringPointReading and MonitoringPointType values, and
		/// ImportMonitoringPoint is likewise a prefix of the two import values above, since the
		/// singular segment is followed directly by more letters.
		/// </summary>
		public const string MonitoringPointService = "http://schemas.vendor.example/synedex/MaintenanceManager/MonitoringPoint";
		public const string MonitoringPointTypeImportService = "http://schemas.vendor.example/synedex/MaintenanceManager/ImportMonitoringPointType";
		public const string MonitoringPointTypeService = "http://schemas.vendor.example/synedex/MaintenanceManager/MonitoringPointType";
		/// <summary>
		/// This entry is distinct from AssetOptionCategoryService: both use AssetRegister, but this
		/// last segment is OptionCategories and that one is AssetOptionCategories, so the two never
		/// compare equal.
		/// </summary>
		public const string OptionCategoryService = "http://schemas.vendor.example/synedex/AssetRegister/OptionCategories";
		public const string PingService = "http://schemas.vendor.example/synedex/System/Ping";
		public const string ProbabilityImportService = "http://schemas.vendor.example/synedex/AssetCarePlan/ImportProbabilities";
		public const string ProbabilityService = "http://schemas.vendor.example/synedex/AssetCarePlan/Probabilities";
		/// <summary>
		/// The module segment is Profiles and the resource segment is the singular Profile;
		/// TreeViewService has the same TreeViews then TreeView shape, and each has a Mobile entry
		/// one segment deeper.
		/// </summary>
		public const string ProfileService = "http://schemas.vendor.example/synedex/Profiles/Profile";
		public const string ProposedPurchaseOrdersService = "http://schemas.vendor.example/synedex/MaterialManager/Categories";
		public const string ProposedWorkOrderGenerateFilterService = "http://schemas.vendor.example/synedex/MaintenanceManager/ProposedWorkOrdersGenerateFilter";
		/// <summary>
		/// This value equals ProposedWorkOrdersService's value on the next line, so both names give
		/// the same string. Two case labels using them in one switch fail to compile as duplicates,
		/// and calling Dictionary.Add with both as keys throws on the second. The value is also a
		/// prefix of ProposedWorkOrderGenerateFilterService's value, so a starts-with test against
		/// it matches the filter entry as well.
		/// </summary>
		public const string ProposedWorkOrderService = "http://schemas.vendor.example/synedex/MaintenanceManager/ProposedWorkOrders";
		public const string ProposedWorkOrdersService = "http://schemas.vendor.example/synedex/MaintenanceManager/ProposedWorkOrders";
		public const string PlanningEventService = "http://schemas.vendor.example/synedex/MaintenanceManager/PlanningEvents";
		public const string PurchaseChangeStatusAndQueueService = "http://schemas.vendor.example/synedex/Common/PurchaseChangeStatusAndQueues";
		public const string PurchaseOrderService = "http://schemas.vendor.example/synedex/MaterialManager/PurchaseOrders";
		public const string PurchaseOrderStatusService = "http://schemas.vendor.example/synedex/MaterialManager/PurchaseOrderStatuses";
		public const string ReceiptService = "http://schemas.vendor.example/synedex/MaterialManager/Receipts";
		public const string RepairTypeImportService = "http://schemas.vendor.example/synedex/AssetCarePlan/ImportRepairTypes";
		public const string RepairTypeService = "http://schemas.vendor.example/synedex/AssetCarePlan/RepairTypes";
		public const string ReportService = "http://schemas.vendor.example/synedex/AnalysisAndMonitoring/Reports";
		public const string RequisitionService = "http://schemas.vendor.example/synedex/MaterialManager/Requisitions";
		/// <summary>
		/// This entry and the one below differ by a single s in both the constant name and the last
		/// segment, RequisitionsChangeStatusAndQueues against RequisitionChangeStatusAndQueues, so
		/// they are different values and neither can stand in for the other. RequisitionService's
		/// value is a prefix of this one, since Requisitions is followed directly by
		/// ChangeStatusAndQueues.
		/// </summary>
		public const string RequisitionsChangeStatusAndQueueService = "http://schemas.vendor.example/synedex/MaterialManager/RequisitionsChangeStatusAndQueues";
		public const string RequisitionChangeStatusAndQueueService = "http://schemas.vendor.example/synedex/MaterialManager/RequisitionChangeStatusAndQueues";
		public const string RequisitionStatusService = "http://schemas.vendor.example/synedex/MaterialManager/RequisitionStatuses";
		public const string RoleImportService = "http://schemas.vendor.example/synedex/SharedConfiguration/ImportRoles";
		public const string RoleService = "http://schemas.vendor.example/synedex/SharedConfiguration/Roles";
		public const string FileStoreService = "http://schemas.vendor.example/synedex/SharedConfiguration/FileStore";
		public const string RollUpPointImportService = "http://schemas.vendor.example/synedex/AssetCarePlan/ImportRollUpPoints";
		public const string RollUpPointService = "http://schemas.vendor.example/synedex/AssetCarePlan/RollUpPoints";
		public const string RootCauseImportService = "http://schemas.vendor.example/synedex/AssetCarePlan/ImportRootCauses";
		public const string RootCauseService = "http://schemas.vendor.example/synedex/AssetCarePlan/RootCauses";
		/// <summary>
		/// Every other value in the class begins with this one, so a starts-with test against it
		/// matches all of them; it is the only value with no segment after the root.
		/// </summary>
		public const string RootService = "http://schemas.vendor.example/synedex";
		public const string SectionImportService = "http://schemas.vendor.example/synedex/Staff/ImportSections";
		public const string SectionService = "http://schemas.vendor.example/synedex/Staff/Sections";
		public const string SiteFinancialYearService = "http://schemas.vendor.example/synedex/Financials/SiteFinancialYears";
		public const string SiteImportService = "http://schemas.vendor.example/synedex/SharedConfiguration/ImportSite";
		public const string SiteService = "http://schemas.vendor.example/synedex/SharedConfiguration/Sites";
		public const string SiteTypeImportService = "http://schemas.vendor.example/synedex/SharedConfiguration/ImportSiteTypes";
		public const string SiteTypeService = "http://schemas.vendor.example/synedex/SharedConfiguration/SiteTypes";
		public const string StaffMemberImportService = "http://schemas.vendor.example/synedex/Staff/ImportStaffMembers";
		public const string StaffMemberService = "http://schemas.vendor.example/synedex/Staff/StaffMembers";
		public const string StandardAttributeImportService = "http://schemas.vendor.example/synedex/SharedConfiguration/ImportStandardAttributes";
		public const string StandardAttributeService = "http://schemas.vendor.example/synedex/SharedConfiguration/StandardAttributes";
		public const string StandardDocumentImportService = "http://schemas.vendor.example/synedex/SharedConfiguration/ImportStandardDocuments";
		public const string StandardDocumentService = "http://schemas.vendor.example/synedex/SharedConfiguration/StandardDocuments";
		public const string StandardLanguageImportService = "http://schemas.vendor.example/synedex/SharedConfiguration/ImportStandardLanguages";
		public const string StandardLanguageService = "http://schemas.vendor.example/synedex/SharedConfiguration/StandardLanguages";
		public const string StandardPhraseImportService = "http://schemas.vendor.example/synedex/SharedConfiguration/ImportStandardPhrases";
		public const string StandardPhraseService = "http://schemas.vendor.example/synedex/SharedConfiguration/StandardPhrases";
		public const string StandardResourceImportService = "http://schemas.vendor.example/synedex/AssetCarePlan/ImportStandardResources";
		public const string StandardResourceService = "http://schemas.vendor.example/synedex/AssetCarePlan/StandardResources";
		public const string StandardTaskImportService = "http://schemas.vendor.example/synedex/AssetCarePlan/ImportStandardTasks";
		public const string StandardTaskService = "http://schemas.vendor.example/synedex/AssetCarePlan/StandardTasks";
		public const string StandardUnitImportService = "http://schemas.vendor.example/synedex/SharedConfiguration/ImportStandardUnits";
		public const string StandardUnitService = "http://schemas.vendor.example/synedex/SharedConfiguration/StandardUnits";
		public const string StockItemImportService = "http://schemas.vendor.example/synedex/MaterialManager/ImportStockItems";
		public const string StockItemService = "http://schemas.vendor.example/synedex/MaterialManager/StockItems";
		public const string StockRevaluationService = "http://schemas.vendor.example/synedex/MaterialManager/StockRevaluation";
		public const string StockTakeService = "http://schemas.vendor.example/synedex/MaterialManager/StockTakes";
		public const string StockTransferService = "http://schemas.vendor.example/synedex/MaterialManager/StockTransfers";
		public const string SupplierImportService = "http://schemas.vendor.example/synedex/MaterialManager/ImportSuppliers";
		public const string SupplierService = "http://schemas.vendor.example/synedex/MaterialManager/Suppliers";
		public const string SystemOptionService = "http://schemas.vendor.example/synedex/SharedConfiguration/SystemOptions";
		public const string CommandService = "http://schemas.vendor.example/synedex/Common/Commands";
		public const string TaskImportanceImportService = "http://schemas.vendor.example/synedex/AssetCarePlan/ImportTaskImportances";
		public const string TaskImportanceService = "http://schemas.vendor.example/synedex/AssetCarePlan/TaskImportances";
		public const string TaskIntervalTypeImportService = "http://schemas.vendor.example/synedex/AssetCarePlan/ImportTaskIntervalTypes";
		public const string TaskIntervalTypeService = "http://schemas.vendor.example/synedex/AssetCarePlan/TaskIntervalTypes";
		public const string TradeImportService = "http://schemas.vendor.example/synedex/Staff/ImportTrades";
		public const string TradeService = "http://schemas.vendor.example/synedex/Staff/Trades";
		public const string TreeViewService = "http://schemas.vendor.example/synedex/TreeViews/TreeView";
		public const string TypeOfWorkImportService = "http://schemas.vendor.example/synedex/AssetCarePlan/ImportTypesOfWork";
		public const string TypeOfWorkService = "http://schemas.vendor.example/synedex/AssetCarePlan/TypesOfWork";
		public const string UserDefinedFieldService = "http://schemas.vendor.example/synedex/SharedConfiguration/UserDefinedFields";
		public const string UserImportService = "http://schemas.vendor.example/synedex/SharedConfiguration/ImportUsers";
		/// <summary>
		/// User rights use Common, while UserService and UserImportService use SharedConfiguration,
		/// so the entries about users do not share one module segment.
		/// </summary>
		public const string UserRightsService = "http://schemas.vendor.example/synedex/Common/UserRights";
		public const string UserService = "http://schemas.vendor.example/synedex/SharedConfiguration/Users";
		public const string WarehouseImportService = "http://schemas.vendor.example/synedex/MaterialManager/ImportWarehouses";
		public const string WarehouseItemImportService = "http://schemas.vendor.example/synedex/MaterialManager/ImportWarehouseItems";
		public const string WarehouseItemService = "http://schemas.vendor.example/synedex/MaterialManager/WarehouseItems";
		public const string WarehouseService = "http://schemas.vendor.example/synedex/MaterialManager/Warehouses";
		public const string WorkOrderImportService = "http://schemas.vendor.example/synedex/MaintenanceManager/ImportWorkOrders";
		public const string WorkOrderImportanceImportService = "http://schemas.vendor.example/synedex/MaintenanceManager/ImportWorkOrderImportances";
		public const string WorkOrderImportanceService = "http://schemas.vendor.example/synedex/MaintenanceManager/WorkOrderImportances";
		public const string WorkOrderService = "http://schemas.vendor.example/synedex/MaintenanceManager/WorkOrders";
		public const string WorkOrderStatusService = "http://schemas.vendor.example/synedex/MaintenanceManager/WorkOrderStatuses";
		public const string WorkRequestService = "http://schemas.vendor.example/synedex/MaintenanceManager/WorkRequests";
		/// <summary>
		/// The value ends in WorkRequestsChangeWorkOrders, so WorkRequestService's value is a
		/// prefix of it, and a starts-with test against WorkRequestService also matches this entry.
		/// The constant's name does not reproduce that last segment.
		/// </summary>
		public const string WorkRequestWorkOrderService = "http://schemas.vendor.example/synedex/MaintenanceManager/WorkRequestsChangeWorkOrders";
		/// <summary>
		/// Entries whose paths contain Notifications put that extra segment between
		/// SharedConfiguration and the resource, giving three segments after the root rather than
		/// two. This trigger sits there, while ServiceLevelAgreementService below uses
		/// MaintenanceManager. The last segment does not always repeat the constant's name:
		/// NotificationTemplateService ends in Templates, while NotificationAuditService keeps
		/// NotificationAudits.
		/// </summary>
		public const string ServiceLevelTriggerService = "http://schemas.vendor.example/synedex/SharedConfiguration/Notifications/ServiceLevelTriggers";
		public const string ServiceLevelAgreementService = "http://schemas.vendor.example/synedex/MaintenanceManager/ServiceLevelAgreementService";
		public const string WorkOrderStatusChangeTriggerService = "http://schemas.vendor.example/synedex/SharedConfiguration/Notifications/WorkOrderStatusChangeTriggers";
		public const string ScheduledTriggerService = "http://schemas.vendor.example/synedex/SharedConfiguration/Notifications/ScheduledTriggers";
		public const string NotificationTemplateService = "http://schemas.vendor.example/synedex/SharedConfiguration/Notifications/Templates";
		public const string NotificationAuditService = "http://schemas.vendor.example/synedex/SharedConfiguration/Notifications/NotificationAudits";
		/// <summary>
		/// Its last segment is the singular ImportUserDefinedFieldPredefinedValue, while
		/// UserDefinedFieldService ends in the plural UserDefinedFields; copy such values exactly
		/// rather than building them from a related entry.
		/// </summary>
		public const string UserDefinedFieldPredefinedValueImportService = "http://schemas.vendor.example/synedex/SharedConfiguration/ImportUserDefinedFieldPredefinedValue";
		public const string ServiceLevelEvaluationTriggerService = "http://schemas.vendor.example/synedex/SharedConfiguration/Notifications/ServiceLevelEvaluationTriggers";
		public const string WorkRequestImportService = "http://schemas.vendor.example/synedex/MaintenanceManager/ImportWorkRequests";
		public const string CommunicationProviderService = "http://schemas.vendor.example/synedex/SharedConfiguration/Notifications/CommunicationProviders";
		/// <summary>
		/// Search index definitions use SharedConfiguration, while SearchService below uses Common,
		/// so the two search entries carry different module segments.
		/// </summary>
		public const string SearchIndexDefinitionService = "http://schemas.vendor.example/synedex/SharedConfiguration/SearchIndexDefinitions";
		public const string SearchService = "http://schemas.vendor.example/synedex/Common/Search";
		public const string ContactService = "http://schemas.vendor.example/synedex/SharedConfiguration/Contacts";
		/// <summary>
		/// This is the import partner of LogSheetService: it has the same PerformanceManager
		/// module, with Import in front of LogSheets, though it is declared far from that entry.
		/// </summary>
		public const string LogSheetImportService = "http://schemas.vendor.example/synedex/PerformanceManager/ImportLogSheets";
	}
}
