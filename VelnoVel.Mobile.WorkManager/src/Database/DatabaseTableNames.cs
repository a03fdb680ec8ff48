/*
 * Holds the SQL table names of the local database as string constants; each value is the
 * constant's name without the SqlTableName prefix, for example SqlTableNameUnits is Units.
 */
namespace VelnoVel.Mobile.WorkManager.Database
{
    /// <summary>
    /// Because these are const, their values are copied into each assembly that uses them at
    /// compile time, so a changed name reaches that assembly only after it is rebuilt.
    /// </summary>
    public static class DatabaseTableNames
    {
        /// <summary>
        /// The entries are in alphabetical order down to WorkTaskSparesOfflineState; the ones from
        /// SyncRecords onward follow no order, so a new name can be added anywhere.
        /// </summary>
        public const string SqlTableNameComponents = "Components";
        public const string SqlTableNameDatabaseMigration = "DatabaseMigration";
        /// <summary>
        /// Failures, FailureTypes, RepairTypes, RootCauses, StaffMembers, TypesOfWork and
        /// TimeLossReasons each have a matching table with a Lookup prefix;
        /// LookupWorkOrderPreconfiguredReasons has no unprefixed counterpart here.
        /// </summary>
        public const string SqlTableNameFailures = "Failures";
        public const string SqlTableNameFailureTypes = "FailureTypes";
        public const string SqlTableNameFileTypes = "FileTypes";
        public const string SqlTableNameListGroupingColumns = "ListGroupingColumns";
        public const string SqlTableNameListSortingColumns = "ListSortingColumns";
        public const string SqlTableNameLookupFailures = "LookupFailures";
        public const string SqlTableNameLookupFailureTypes = "LookupFailureTypes";
        public const string SqlTableNameLookupRepairTypes = "LookupRepairTypes";
        public const string SqlTableNameLookupRootCauses = "LookupRootCauses";
        public const string SqlTableNameLookupStaffMembers = "LookupStaffMembers";
        public const string SqlTableNameLookupTypesOfWork = "LookupTypesOfWork";
        public const string SqlTableNameLookupWorkOrderPreconfiguredReasons = "LookupWorkOrderPreconfiguredReasons";
        public const string SqlTableNameRepairTypes = "RepairTypes";
        public const string SqlTableNameRootCauses = "RootCauses";
        public const string SqlTableNameSettings = "Settings";
        public const string SqlTableNameSharedDocuments = "SharedDocuments";
        public const string SqlTableNameStaffMembers = "StaffMembers";
        public const string SqlTableNameSuppliers = "Suppliers";
        public const string SqlTableNameSystemOptionsApplicableWorkOrderStatuses = "SystemOptionsApplicableWorkOrderStatuses";
        public const string SqlTableNameTypesOfWork = "TypesOfWork";
        public const string SqlTableNameUnits = "Units";
        public const string SqlTableNameUserProfileConnections = "UserProfileConnections";
        public const string SqlTableNameUserProfiles = "UserProfiles";
        public const string SqlTableNameWarehouses = "Warehouses";
        public const string SqlTableNameWorkOrderChangeLog = "WorkOrderChangeLog";
        public const string SqlTableNameWorkOrderDocumentLaunchState = "WorkOrderDocumentLaunchState";
        public const string SqlTableNameWorkOrderDocuments = "WorkOrderDocuments";
        public const string SqlTableNameWorkOrderDocumentsOfflineState = "WorkOrderDocumentsOfflineState";
        public const string SqlTableNameWorkOrderErrors = "WorkOrderErrors";
        /// <summary>
        /// The work order companion table is WorkOrderOfflineState, in the singular, although the
        /// main table is WorkOrders; the other five OfflineState tables repeat their base table's
        /// name exactly.
        /// </summary>
        public const string SqlTableNameWorkOrderOfflineState = "WorkOrderOfflineState";
        public const string SqlTableNameWorkOrders = "WorkOrders";
        public const string SqlTableNameWorkOrdersListSettings = "WorkOrdersListSettings";
        public const string SqlTableNameWorkTaskLabour = "WorkTaskLabour";
        public const string SqlTableNameWorkTaskLabourOfflineState = "WorkTaskLabourOfflineState";
        public const string SqlTableNameWorkTasks = "WorkTasks";
        public const string SqlTableNameWorkTasksOfflineState = "WorkTasksOfflineState";
        public const string SqlTableNameWorkTaskSpares = "WorkTaskSpares";
        public const string SqlTableNameWorkTaskSparesOfflineState = "WorkTaskSparesOfflineState";
        /// <summary>
        /// SyncRecords is plural and SyncRecordContent singular; each value must be used exactly as
        /// written.
        /// </summary>
        public const string SqlTableNameSyncRecords = "SyncRecords";
        public const string SqlTableNameSyncRecordContent = "SyncRecordContent";
        public const string SqlTableNameWorkOrderDowntimes = "WorkOrderDowntimes";
        public const string SqlTableNameWorkOrderDowntimesOfflineState = "WorkOrderDowntimesOfflineState";
        public const string SqlTableNameLookupTimeLossReasons = "LookupTimeLossReasons";
        public const string SqlTableNameTimeLossReasons = "TimeLossReasons";
    }
}
