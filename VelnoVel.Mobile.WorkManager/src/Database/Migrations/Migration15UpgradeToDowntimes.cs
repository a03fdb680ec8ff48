/*
 * Upgrades the local SQLite schema to hold work-order downtimes. RunMigration first creates four
 * new tables from the nested SQL constants. It then adds a downtime reference column to the
 * change-log, error and sync tables, and a LatestStartedResumedDate column to the work-order and
 * work-order offline-state tables. The five CREATE statements for existing tables are never
 * executed directly: each is handed to MigrationUtils.AddColumnsInTable along with the table name
 * and the names of the columns to add. The new tables are created before those column additions,
 * so WorkOrderDowntimes exists before any added column refers to it.
 */
using System.Collections.Generic;
using VelnoVel.Mobile.Plugins.Storage;

namespace VelnoVel.Mobile.WorkManager.Database.Migrations
{
    /// <summary>
    /// Implements IDataMigrator through its single RunMigration method. The class keeps no state,
    /// so all its work is the sequence of statements it issues on the connection passed in.
    /// </summary>
    public class Migration15UpgradeToDowntimes : IDataMigrator
    {
        /// <summary>
        /// Holds full table definitions as compile-time strings. Four are executed verbatim to
        /// create new tables. The other five describe existing tables and serve only as input to
        /// the column-adding helper; each of those contains the column named in its
        /// AddColumnsInTable call.
        /// </summary>
        private static class SqlConstants
        {
            /// <summary>
            /// Full WorkOrders definition, from which RunMigration adds only
            /// LatestStartedResumedDate, declared BIGINT like CompleteBy, CompletedOn and the other
            /// date columns. None of the other columns or constraints in this text are executed
            /// here.
            /// </summary>
            public const string SqlCreateTableWorkOrders =
                @"
CREATE TABLE WorkOrders 
(
    Id                                          INTEGER PRIMARY KEY,
    UserProfileConnectionId                     INTEGER NOT NULL,    
    ServerId                                    BIGINT,    
    Version                                     INTEGER NOT NULL,
    MobileStatus                                INTEGER NOT NULL,
    Code                                        TEXT,
    WorkRequired                                TEXT,
    ContractorWorkPerformed                     TEXT,
    ServerWorkOrderStatusId                     BIGINT,
    WorkOrderStatusCode                         TEXT,
    WorkOrderStatusDescription                  TEXT,
    WorkOrderStatusBaseStatus                   INTEGER,
    AssetBarcode                                TEXT,
    AssetCode                                   TEXT,
    AssetDescription                            TEXT,
    AssetSerialNumber                           TEXT,
    ServerAssetId                               BIGINT,
    AssetTreePath                               TEXT,            
    CompleteBy                                  BIGINT,
    CompletedOn                                 BIGINT,
    Requester                                   TEXT,
    Contact                                     TEXT,
    Email                                       TEXT,
    IsActive                                    INTEGER,
    LocationCode                                TEXT,
    LocationDescription                         TEXT,
    Phone                                       TEXT,
    RequiredBy                                  BIGINT,
    ServerSiteId                                BIGINT,
    SiteCode                                    TEXT,
    SiteDescription                             TEXT,
    StaffId                                     INT,
    WorkStartedOn                               BIGINT,                    
    SiteAddressLine1                            TEXT,
    SiteAddressLine2                            TEXT,
    SiteAddressLine3                            TEXT,
    SiteContact1                                TEXT,
    SiteContact1Email                           TEXT,
    SiteContact1Mobile                          TEXT,
    SiteContact1Phone                           TEXT,
    SiteContact2                                TEXT,
    SiteContact2Email                           TEXT,
    SiteContact2Mobile                          TEXT,
    SiteContact2Phone                           TEXT,
    SiteEmail                                   TEXT,
    SitePhone                                   TEXT,
    GeneralLedgerCode                           TEXT,
    GeneralLedgerDescription                    TEXT,
    ImportanceCode                              TEXT,
    ImportanceDescription                       TEXT,
    FailedComponentId                           INTEGER,                        
    FailureTypeId                               INTEGER,       
    FailureId                                   INTEGER,       
    RepairTypeId                                INTEGER,       
    RootCauseId                                 INTEGER,
    GeoLocation                                 TEXT,
    AssetGeoLocation                            TEXT,
    Notes                                       TEXT,
    TypeOfWorkId                                INTEGER,
    SiteGeoLocation                             TEXT,
    ImportanceWeight                            INTEGER,
    AssetLocationGeoLocation                    TEXT,
    OriginatorContactCode                       TEXT,
    ReceivedOn                                  BIGINT,
    ParentWorkOrderCode                         TEXT,
    ParentWorkOrderDescription                  TEXT,
    IsPermitRequired                            INT,
    IsScheduled                                 INT,
    EventCode                                   TEXT,
    EventDescription                            TEXT,
    IntervalCode                                TEXT,
    DurationInDays                              INT,
    EstimatedDurationInMinutes                  INT,
    EstimatedDowntimeInMinutes                  INT,
    MotionType                                  INT,
    MotionTypeDescription                       TEXT,
    SectionCode                                 TEXT,
    SectionDescription                          TEXT,
    TradeCode                                   TEXT,
    TradeDescription                            TEXT,
    CostCentreCode                              TEXT,
    CostCentreDescription                       TEXT,
    ProgressPercentage                          DOUBLE,
    PermitNumber                                TEXT,
    ProposalNumber                              TEXT,
    Investigated                                INT,
    InvestigatedOn                              BIGINT,
    InvestigatedByUserCode                      TEXT,
    InvestigatedByUserDescription               TEXT,
    Approved                                    INT,
    ApprovedOn                                  BIGINT,
    ApprovedByUserCode                          TEXT,
    ApprovedByUserDescription                   TEXT,
    WorkClassification1ValueCode                TEXT,
    WorkClassification1ValueDescription         TEXT,
    WorkClassification2ValueCode                TEXT,
    WorkClassification2ValueDescription         TEXT,
    WorkClassification3ValueCode                TEXT,
    WorkClassification3ValueDescription         TEXT,
    WorkClassification4ValueCode                TEXT,
    WorkClassification4ValueDescription         TEXT,
    WorkClassification5ValueCode                TEXT,
    WorkClassification5ValueDescription         TEXT,
    TaskClassification1ValueCode                TEXT,
    TaskClassification1ValueDescription         TEXT,
    TaskClassification2ValueCode                TEXT,
    TaskClassification2ValueDescription         TEXT,
    TaskClassification3ValueCode                TEXT,
    TaskClassification3ValueDescription         TEXT,
    TaskClassification4ValueCode                TEXT,
    TaskClassification4ValueDescription         TEXT,
    TaskClassification5ValueCode                TEXT,
    TaskClassification5ValueDescription         TEXT,
    TaskClassification6ValueCode                TEXT,
    TaskClassification6ValueDescription         TEXT,
    TaskClassification7ValueCode                TEXT,
    TaskClassification7ValueDescription         TEXT,
    TaskClassification8ValueCode                TEXT,
    TaskClassification8ValueDescription         TEXT,
    Priority                                    DOUBLE,
    PlanningAndSchedulingStatus                 INT,
    NumberOfTimesScheduled                      INT,
    EventWorkOrdersEventCode                    TEXT,
    EventWorkOrdersEventDescription             TEXT,
    ServiceLevelAgreementCode                   TEXT,
    GeographicDataReferenceAssetCode            TEXT,
    GeographicDataReferenceAssetDescription     TEXT,
    GeographicDataMeasurementUnitCode           TEXT,
    GeographicDataMeasurementUnitDescription    TEXT,
    GeographicDataStartPosition                 TEXT,
    GeographicDataEndPosition                   TEXT,
    GeographicDataLength                        DOUBLE,
    GeographicDataNotes                         TEXT,
    StartOnDate                                 BIGINT,
    HasBeenPausedCount                          INTEGER,
    HasBeenResumedCount                         INTEGER,
    LatestStartedResumedDate                    BIGINT,
                 
    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE,
    FOREIGN KEY (StaffId) REFERENCES StaffMembers (Id),
    FOREIGN KEY (FailedComponentId) REFERENCES Components (Id),
    FOREIGN KEY (FailureTypeId) REFERENCES FailureTypes (Id),
    FOREIGN KEY (FailureId) REFERENCES Failures (Id),
    FOREIGN KEY (RepairTypeId) REFERENCES RepairTypes (Id),
    FOREIGN KEY (RootCauseId) REFERENCES RootCauses (Id),
    FOREIGN KEY (TypeOfWorkId) REFERENCES TypesOfWork (Id)
)
";

            /// <summary>
            /// Offline-state row keyed one-to-one by WorkOrderId and removed by cascade with its
            /// work order. RunMigration takes only LatestStartedResumedDate from this statement,
            /// which sits beside HasBeenPausedCount and HasBeenResumedCount in the definition.
            /// </summary>
            public const string SqlCreateTableWorkOrderOfflineState =
                @"
CREATE TABLE WorkOrderOfflineState 
(
    WorkOrderId                 INTEGER NOT NULL PRIMARY KEY,
    WorkStartedOn               BIGINT,
    CompletedOn                 BIGINT,
    ContractorWorkPerformed     TEXT,
    MobileStatus                INTEGER NOT NULL,
    Code                        TEXT,
    Signature                   BLOB,
    SignatureName               TEXT,
    ServerAssetId               BIGINT,
    AssetCode                   TEXT,
    AssetDescription            TEXT,
    AssetSerialNumber           TEXT,
    AssetBarcode                TEXT,
    AssetLookupFreeText         TEXT,            
    WorkRequired                TEXT,
    IsMine                      BOOLEAN,
    FailedComponentId           INTEGER,                 
    FailureTypeId               INTEGER,       
    FailureId                   INTEGER,       
    RepairTypeId                INTEGER,       
    RootCauseId                 INTEGER,       
    Notes                       TEXT,
    TypeOfWorkId                INTEGER,       
    HasBeenPausedCount          INTEGER,
    HasBeenResumedCount         INTEGER,
    LatestStartedResumedDate    BIGINT,

    FOREIGN KEY (WorkOrderId) REFERENCES WorkOrders (Id) ON DELETE CASCADE,
    FOREIGN KEY (FailedComponentId) REFERENCES Components (Id),
    FOREIGN KEY (FailureTypeId) REFERENCES FailureTypes (Id),
    FOREIGN KEY (FailureId) REFERENCES Failures (Id),
    FOREIGN KEY (RepairTypeId) REFERENCES RepairTypes (Id),
    FOREIGN KEY (RootCauseId) REFERENCES RootCauses (Id),
    FOREIGN KEY (TypeOfWorkId) REFERENCES TypesOfWork (Id)
)
";

            /// <summary>
            /// Change-log definition used to add WorkOrderDowntimeId. That column references
            /// WorkOrderDowntimes with ON DELETE CASCADE. When foreign-key enforcement is on,
            /// deleting a downtime therefore also deletes its log entries, just as deleting a task,
            /// labour or spare row does for theirs.
            /// </summary>
            public const string SqlCreateTableWorkOrderChangeLog =
                @"
CREATE TABLE WorkOrderChangeLog (
    Id                      INTEGER PRIMARY KEY NOT NULL,
    WorkOrderId             INTEGER NOT NULL,
    TaskId                  INTEGER,
    TaskLabourId            INTEGER,
    Change                  INTEGER NOT NULL,
    ChangeDate              BIGINT  NOT NULL,
    DocumentId              INTEGER,                    
    SnapshotId              TEXT NOT NULL,
    GpsPosition             TEXT,
    ChangeReason            TEXT,
    TaskSpareId             INTEGER,
    PreconfiguredReasonId   INTEGER,
    WorkOrderDowntimeId     INTEGER,
    
    FOREIGN KEY (WorkOrderId) REFERENCES WorkOrders (Id) ON DELETE CASCADE,
    FOREIGN KEY (TaskId) REFERENCES WorkTasks (Id) ON DELETE CASCADE,
    FOREIGN KEY (TaskLabourId) REFERENCES WorkTaskLabour (Id) ON DELETE CASCADE,
    FOREIGN KEY (TaskSpareId) REFERENCES WorkTaskSpares (Id) ON DELETE CASCADE,
    FOREIGN KEY (PreconfiguredReasonId) REFERENCES LookupWorkOrderPreconfiguredReasons (Id),
    FOREIGN KEY (WorkOrderDowntimeId) REFERENCES WorkOrderDowntimes (Id) ON DELETE CASCADE
)
";

            /// <summary>
            /// New downtime table, linked through the required ParentId to a work order and removed
            /// by cascade with it. ServerId is nullable, and SQLite treats NULLs as distinct in a
            /// UNIQUE constraint, so several unsynced rows can share one UserProfileConnectionId.
            /// Two rows with, say, connection 1 and ServerId 500 do conflict, and ON CONFLICT
            /// ROLLBACK then rolls back the whole enclosing transaction, not just the failing
            /// statement.
            /// </summary>
            public const string SqlCreateTableWorkOrderDowntimes =
                @"
CREATE TABLE WorkOrderDowntimes 
(
    Id                          INTEGER PRIMARY KEY,
    UserProfileConnectionId     INTEGER NOT NULL,
    ServerId                    BIGINT,
    Version                     INTEGER NOT NULL,
    ParentId                    INTEGER NOT NULL,
    TimeLossReasonId            INTEGER,
    DownFrom                    BIGINT,
    DownTo                      BIGINT,
    Duration                    INTEGER,
    Notes                       TEXT,

    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,
    FOREIGN KEY (ParentId) REFERENCES WorkOrders (Id) ON DELETE CASCADE,
    FOREIGN KEY (TimeLossReasonId) REFERENCES TimeLossReasons (Id)
    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE
)
";

            /// <summary>
            /// Local edits to a downtime, tied to WorkOrderDowntimes by WorkOrderDowntimeId. It
            /// carries the same editable fields as the downtime row (reason, from, to, duration,
            /// notes) but none of its identity or version columns. It cascades away with the
            /// downtime it belongs to.
            /// </summary>
            public const string SqlCreateTableWorkOrderDowntimesOfflineState =
                @"
CREATE TABLE WorkOrderDowntimesOfflineState
(
    WorkOrderDowntimeId         INTEGER NOT NULL,
    TimeLossReasonId            INTEGER,
    DownFrom                    BIGINT,
    DownTo                      BIGINT,
    Duration                    INTEGER,
    Notes                       TEXT,
 
    FOREIGN KEY (WorkOrderDowntimeId) REFERENCES WorkOrderDowntimes (Id)  ON DELETE CASCADE                  
    FOREIGN KEY (TimeLossReasonId) REFERENCES TimeLossReasons (Id)
 )
";
            
            /// <summary>
            /// Whatever the constant's name suggests, the table created is LookupTimeLossReasons,
            /// with the same columns and constraints as TimeLossReasons below. ServerId is NOT NULL
            /// here, so the UNIQUE pair is checked for every row.
            /// </summary>
            public const string SqlCreateTableLookupDowntimes =
                @"
CREATE TABLE LookupTimeLossReasons
(
    Id                          INTEGER PRIMARY KEY, 
    UserProfileConnectionId     INTEGER NOT NULL,
    ServerId                    BIGINT NOT NULL,
    Code                        TEXT,
    Description                 TEXT,

    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,
    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE                   
)
";

            /// <summary>
            /// Error-table definition used to add WorkOrderDowntimeId. This lets an error row point
            /// at a downtime, as it already can at a document, task, spare or labour entry. Each
            /// such reference cascades, so with enforcement on an error row disappears with the row
            /// it is about.
            /// </summary>
            public const string SqlCreateTableWorkOrderErrors =
                @"
CREATE TABLE WorkOrderErrors 
(
    Id                          INTEGER PRIMARY KEY,
    UserProfileConnectionId     INTEGER NOT NULL,
    Classification              INTEGER NOT NULL,
    WorkOrderId                 INTEGER,
    DocumentId                  INTEGER,
    WorkTaskId                  INTEGER,
    WorkTaskSpareId             INTEGER,
    WorkTaskLabourId            INTEGER,
    WorkOrderDowntimeId         INTEGER,
    ErrorType                   INTEGER NOT NULL,
    Error                       TEXT NOT NULL,    
  
    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE,
    FOREIGN KEY (WorkOrderId) REFERENCES WorkOrders (Id) ON DELETE CASCADE,
    FOREIGN KEY (DocumentId) REFERENCES WorkOrderDocuments (Id) ON DELETE CASCADE,
    FOREIGN KEY (WorkTaskId) REFERENCES WorkTasks (Id) ON DELETE CASCADE,
    FOREIGN KEY (WorkTaskSpareId) REFERENCES WorkTaskSpares (Id) ON DELETE CASCADE,
    FOREIGN KEY (WorkTaskLabourId) REFERENCES WorkTaskLabour (Id) ON DELETE CASCADE
    FOREIGN KEY (WorkOrderDowntimeId) REFERENCES WorkOrderDowntimes (Id) ON DELETE CASCADE
)";

            /// <summary>
            /// Sync-record definition used to add WorkOrderDowntimeId. WorkOrderId is NOT NULL,
            /// while the downtime reference, like the document and task references, is optional and
            /// cascades on delete.
            /// </summary>
            public const string SqlCreateTableSyncRecords =
                @"

CREATE TABLE SyncRecords 
(
    Id                      INTEGER PRIMARY KEY NOT NULL,
    WorkOrderId             INTEGER NOT NULL,
    DocumentId              INTEGER,    
    TaskId                  INTEGER,
    TaskLabourId            INTEGER,
    TaskSpareId             INTEGER,
    WorkOrderDowntimeId     INTEGER,
    
    FOREIGN KEY (WorkOrderId) REFERENCES WorkOrders (Id) ON DELETE CASCADE,
    FOREIGN KEY (DocumentId) REFERENCES WorkOrderDocuments (Id) ON DELETE CASCADE,    
    FOREIGN KEY (TaskId) REFERENCES WorkTasks (Id) ON DELETE CASCADE,
    FOREIGN KEY (TaskLabourId) REFERENCES WorkTaskLabour (Id) ON DELETE CASCADE,
    FOREIGN KEY (TaskSpareId) REFERENCES WorkTaskSpares (Id) ON DELETE CASCADE
    FOREIGN KEY (WorkOrderDowntimeId) REFERENCES WorkOrderDowntimes (Id) ON DELETE CASCADE
)";

            /// <summary>
            /// Reason table that TimeLossReasonId in both downtime tables points to. Those
            /// references declare no ON DELETE action, so with enforcement on, deleting a reason
            /// that is still referenced fails instead of cascading.
            /// </summary>
            public const string SqlCreateTableTimeLossReasons =
                @"
CREATE TABLE TimeLossReasons
(
    Id                          INTEGER PRIMARY KEY, 
    UserProfileConnectionId     INTEGER NOT NULL,
    ServerId                    BIGINT NOT NULL,
    Code                        TEXT,
    Description                 TEXT,

    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,
    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE                   
)
";
        }
        
        /// <summary>
        /// Issues every statement on the given connection in order. Nothing here opens a
        /// transaction, so any grouping of these steps into one unit is left to the caller. The
        /// CREATE TABLE statements have no IF NOT EXISTS, so each new table must be absent when
        /// this runs or SQLite raises an error.
        /// </summary>
        public void RunMigration(IDbConnection cnn)
        {
            // Created first so the column additions further down can reference it. Its
            // TimeLossReasonId points to TimeLossReasons, which is created a few statements later;
            // SQLite accepts a foreign key to a not-yet-existing table at CREATE time and only
            // checks it when rows are written.
            cnn.Execute(SqlConstants.SqlCreateTableWorkOrderDowntimes);
            // Created after WorkOrderDowntimes, the table its WorkOrderDowntimeId references.
            cnn.Execute(SqlConstants.SqlCreateTableWorkOrderDowntimesOfflineState);
            // Creates LookupTimeLossReasons. No table in this migration holds a foreign key to it.
            cnn.Execute(SqlConstants.SqlCreateTableLookupDowntimes);
            // Creates TimeLossReasons, the parent of both downtime tables' TimeLossReasonId.
            cnn.Execute(SqlConstants.SqlCreateTableTimeLossReasons);
            
            // Each AddColumnsInTable call passes the full definition, the table name and a list of
            // column names. Because the list holds only names, any type or constraint for a new
            // column is available to the helper only from the SQL text. Here that text gives
            // WorkOrderDowntimeId as INTEGER with a cascading reference to WorkOrderDowntimes.
            MigrationUtils.AddColumnsInTable(cnn, 
                SqlConstants.SqlCreateTableWorkOrderChangeLog, 
                "WorkOrderChangeLog", new List<string>() { "WorkOrderDowntimeId"});
            
            // Same downtime column for error rows, taken from the error-table definition above.
            MigrationUtils.AddColumnsInTable(cnn, 
                SqlConstants.SqlCreateTableWorkOrderErrors, 
                "WorkOrderErrors", new List<string>() { "WorkOrderDowntimeId"});
            
            // Same downtime column for sync records, so a pending sync can point at a single
            // downtime.
            MigrationUtils.AddColumnsInTable(cnn, 
                SqlConstants.SqlCreateTableSyncRecords, 
                "SyncRecords", new List<string>() { "WorkOrderDowntimeId"});
            
            // WorkOrders gains LatestStartedResumedDate, typed BIGINT in the definition passed
            // here. This step and the next do not depend on the downtime tables created above.
            MigrationUtils.AddColumnsInTable(cnn, 
                SqlConstants.SqlCreateTableWorkOrders, 
                "WorkOrders", new List<string>() { "LatestStartedResumedDate"});

            // Offline-state table gains the same LatestStartedResumedDate column under the same
            // name as in WorkOrders.
            MigrationUtils.AddColumnsInTable(cnn, 
                SqlConstants.SqlCreateTableWorkOrderOfflineState, 
                "WorkOrderOfflineState", new List<string>() { "LatestStartedResumedDate"});
        }
    }
}
