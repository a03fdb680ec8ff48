/*
 * Brings an existing schema up to this migration step. For five existing tables it hands a shared
 * helper that table's full new CREATE statement together with the names of the columns this step
 * adds, and it creates one new lookup table outright. RunMigration runs these steps in a fixed
 * order on the one connection it is given. The nested constants hold complete target definitions
 * rather than ALTER statements. Work orders, work tasks and both offline-state tables gain Notes,
 * work orders also gain two geolocation columns, and the change log gains a reference to a
 * preconfigured reason.
 */
using System;
using System.Collections.Generic;

using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Database.Migrations;

namespace VelnoVel.Mobile.WorkManager.Database.Migrations
{
    /// <summary>
    /// Implements IDataMigrator, so RunMigration(IDbConnection) is the contract a caller invokes;
    /// the class keeps no fields, and everything each step needs comes from the nested constants
    /// and the literal column lists.
    /// </summary>
    public class Migration5UpgradeToWorkTaskSparesPhase2 : IDataMigrator
    {
        #region SqlConstants

        /// <summary>
        /// Each constant is a complete CREATE TABLE describing the table as it should look after
        /// this step, with the columns it already had alongside the new ones, so the helper
        /// receives the whole target shape and not only the additions.
        /// </summary>
        private static class SqlConstants
        {
            /// <summary>
            /// Target shape for WorkOrders; GeoLocation, AssetGeoLocation and Notes at the end are
            /// the three names RunMigration lists for this table. Deleting the owning
            /// UserProfileConnections row cascades here, while the failure, component, repair and
            /// root-cause references have no cascade.
            /// </summary>
            public const string SqlCreateTableWorkOrders = @"
CREATE TABLE WorkOrders 
(
    Id                          INTEGER PRIMARY KEY,
    UserProfileConnectionId     INTEGER NOT NULL,    
    ServerId                    BIGINT,    
    Version                     INTEGER NOT NULL,
    MobileStatus                INTEGER NOT NULL,
    Code                        TEXT,
    WorkRequired                TEXT,
    ContractorWorkPerformed     TEXT,
    ServerWorkOrderStatusId     BIGINT,
    WorkOrderStatusCode         TEXT,
    WorkOrderStatusDescription  TEXT,
    WorkOrderStatusBaseStatus   INTEGER,
    AssetBarcode                TEXT,
    AssetCode                   TEXT,
    AssetDescription            TEXT,
    AssetSerialNumber           TEXT,
    ServerAssetId               BIGINT,
    AssetTreePath               TEXT,            
    CompleteBy                  BIGINT,
    CompletedOn                 BIGINT,
    Requester                   TEXT,
    Contact                     TEXT,
    Email                       TEXT,
    IsActive                    INTEGER,
    LocationCode                TEXT,
    LocationDescription         TEXT,
    Phone                       TEXT,
    RequiredBy                  BIGINT,
    ServerSiteId                BIGINT,
    SiteCode                    TEXT,
    SiteDescription             TEXT,
    StaffId                     INT,
    WorkStartedOn               BIGINT,                    
    SiteAddressLine1            TEXT,
    SiteAddressLine2            TEXT,
    SiteAddressLine3            TEXT,
    SiteContact1                TEXT,
    SiteContact1Email           TEXT,
    SiteContact1Mobile          TEXT,
    SiteContact1Phone           TEXT,
    SiteContact2                TEXT,
    SiteContact2Email           TEXT,
    SiteContact2Mobile          TEXT,
    SiteContact2Phone           TEXT,
    SiteEmail                   TEXT,
    SitePhone                   TEXT,
    GeneralLedgerCode           TEXT,
    GeneralLedgerDescription    TEXT,
    ImportanceCode              TEXT,
    ImportanceDescription       TEXT,
    FailedComponentId           INTEGER,                        
    FailureTypeId               INTEGER,       
    FailureId                   INTEGER,       
    RepairTypeId                INTEGER,       
    RootCauseId                 INTEGER,
    GeoLocation                 TEXT,
    AssetGeoLocation            TEXT,
    Notes                       TEXT,
                    
    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE,
    FOREIGN KEY (StaffId) REFERENCES StaffMembers (Id),
    FOREIGN KEY (FailedComponentId) REFERENCES Components (Id),
    FOREIGN KEY (FailureTypeId) REFERENCES FailureTypes (Id),
    FOREIGN KEY (FailureId) REFERENCES Failures (Id),
    FOREIGN KEY (RepairTypeId) REFERENCES RepairTypes (Id),
    FOREIGN KEY (RootCauseId) REFERENCES RootCauses (Id)
)
";
            /// <summary>
            /// Target shape for WorkTasks, where Notes is the column added. Both UNIQUE constraints
            /// use ON CONFLICT ROLLBACK, so in SQLite a duplicate rolls back the whole enclosing
            /// transaction, not just the statement. Because SQLite treats NULLs in a UNIQUE set as
            /// distinct, two tasks with ParentId 4 and AssetTaskId 9 but NULL FollowUpTaskId and
            /// SubTaskId do not conflict. Deleting a work order removes its tasks through ParentId.
            /// </summary>
            public const string SqlCreateTableWorkTasks = @"
CREATE TABLE WorkTasks 
(
    Id                          INTEGER PRIMARY KEY,
    UserProfileConnectionId     INTEGER NOT NULL,
    ServerId                    BIGINT NOT NULL,
    Version                     INTEGER NOT NULL,
    ParentId                    INTEGER NOT NULL,
    AssetSeqNumPath             TEXT,
    AssetTaskCode               TEXT,
    AssetTaskDescription        TEXT,
    AssetTaskDescriptionLong    TEXT,
    AssetTaskId                 BIGINT,
    CompletedOn                 BIGINT,
    CompletedOnMeterReading     BIGINT,
    ComponentPath               TEXT,
    ComponentSeqNumPath         TEXT,
    FollowUpTaskId              BIGINT,
    InspectionPassed            BOOLEAN,
    IsComplete                  BOOLEAN,
    IsReadingRequired           BOOLEAN,
    MonitoringPointReadingId    BIGINT,
    MonitoringPointReadingValue BIGINT,
    SequenceNumber              INTEGER,
    SubTaskId                   BIGINT,
    TaskAssetCode               TEXT,
    TaskAssetDescription        TEXT,
    TaskComponentCode           TEXT,
    TaskComponentDescription    TEXT,
    TaskIsInspection            BOOLEAN,
    TaskIsMandatory             BOOLEAN,
    TaskMeterCode               TEXT,
    TaskMeterDescription        TEXT,
    TaskMeterId                 BIGINT,
    TaskMonitoringPointId       BIGINT,
    TaskMonitoringPointCode     TEXT,
    TaskMonitoringPointDescription    TEXT,
    AssetTaskSequenceNumber     INTEGER,
    FollowUpTaskSequenceNumber  INTEGER,
    SubTaskSequenceNumber       INTEGER,
    TaskSchedulingKind          INTEGER,
    TaskSchedulingMethod        INTEGER,
    FollowUpWorkOrderId         BIGINT,
    AssetPath                   TEXT,
    MonitoringPointUnitOfMeasurementCode       TEXT,
    MeterReadingUnitOfMeasurementCode          TEXT,

    MonitoringPointTypeBoundsBasedOnReferenceValue    BOOLEAN,
    MonitoringPointTypeHasLowerCriticalBound          BOOLEAN,
    MonitoringPointTypeHasLowerWarningBound           BOOLEAN,
    MonitoringPointTypeHasUpperCriticalBound          BOOLEAN,
    MonitoringPointTypeHasUpperWarningBound           BOOLEAN,

    FollowUpTaskTriggerWhenLower2Exceeded    BOOLEAN,
    FollowUpTaskTriggerWhenLower1Exceeded    BOOLEAN,
    FollowUpTaskTriggerWhenUpper1Exceeded    BOOLEAN,
    FollowUpTaskTriggerWhenUpper2Exceeded    BOOLEAN,

    MonitoringPointLowerCriticalBound    BIGINT,
    MonitoringPointLowerWarningBound     BIGINT,
    MonitoringPointUpperCriticalBound    BIGINT,
    MonitoringPointUpperWarningBound     BIGINT,
    Notes                       TEXT,

    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,
    UNIQUE (ParentId, AssetTaskId, FollowUpTaskId, SubTaskId) ON CONFLICT ROLLBACK,
    FOREIGN KEY (ParentId) REFERENCES WorkOrders (Id) ON DELETE CASCADE,
    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE
)
";
            /// <summary>
            /// Holds per-task copies of completion, reading and Notes fields, keyed by WorkTaskId,
            /// with rows removed when their task is deleted; the definition declares no primary key
            /// or uniqueness on WorkTaskId, so it does not itself limit rows per task.
            /// </summary>
            public const string SqlCreateTableWorkTasksOfflineState = @"
CREATE TABLE WorkTasksOfflineState
(
    WorkTaskId                  INTEGER NOT NULL,
    CompletedOn                 BIGINT,
    CompletedOnMeterReading     BIGINT,
    InspectionPassed            BOOLEAN,
    IsComplete                  BOOLEAN,
    MonitoringPointReadingValue BIGINT,
    Notes                       TEXT,
 
    FOREIGN KEY (WorkTaskId) REFERENCES WorkTasks (Id)  ON DELETE CASCADE                  
)
";

            /// <summary>
            /// WorkOrderId is the primary key, so there is at most one offline-state row per work
            /// order, and it goes with the work order by cascade; Notes is the column this step
            /// adds.
            /// </summary>
            public const string SqlCreateTableWorkOrderOfflineState = @"
CREATE TABLE WorkOrderOfflineState 
(
    WorkOrderId                 INTEGER NOT NULL PRIMARY KEY,
    WorkStartedOn               BIGINT,
    CompletedOn                 BIGINT,
    ContractorWorkPerformed     TEXT,
    MobileStatus                INTEGER NOT NULL,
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

    FOREIGN KEY (WorkOrderId) REFERENCES WorkOrders (Id) ON DELETE CASCADE,
    FOREIGN KEY (FailedComponentId) REFERENCES Components (Id),
    FOREIGN KEY (FailureTypeId) REFERENCES FailureTypes (Id),
    FOREIGN KEY (FailureId) REFERENCES Failures (Id),
    FOREIGN KEY (RepairTypeId) REFERENCES RepairTypes (Id),
    FOREIGN KEY (RootCauseId) REFERENCES RootCauses (Id),

    -- if AssetLookupFreeText has a value then AssetBarCode and AssetId must both be empty, because it implies that the user did not find an asset id match in a lookup when a work order was created
    CONSTRAINT AssetLookupFreeText CHECK ((AssetLookupFreeText IS NULL) || (AssetBarcode IS NULL AND ServerAssetId IS NULL))
)
";

            /// <summary>
            /// The new lookup table, built with a plain CREATE rather than through the helper.
            /// ServerId is unique per UserProfileConnectionId with ON CONFLICT ROLLBACK: ServerId 7
            /// under connections 1 and 2 is allowed, but a second ServerId 7 under connection 1
            /// rolls back the transaction.
            /// </summary>
            public const string SqlCreateTableLookupWorkOrderPreconfiguredReasons = @"
CREATE TABLE LookupWorkOrderPreconfiguredReasons
(
    Id                          INTEGER PRIMARY KEY, 
    UserProfileConnectionId     INTEGER NOT NULL,
    ServerId                    BIGINT  NOT NULL,
    Code                        TEXT,
    Description                 TEXT,
    Classification              INTEGER,
    SequenceNumber              INTEGER,

    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,                   
    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE
)
";
            /// <summary>
            /// Target shape for the change log, where PreconfiguredReasonId is the new column. It
            /// references the lookup table without a cascade, unlike the task, labour and spare
            /// references, whose deletion also deletes the log rows pointing at them.
            /// </summary>
            public const string SqlCreateTableWorkOrderChangeLog = @"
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
    
    FOREIGN KEY (WorkOrderId) REFERENCES WorkOrders (Id) ON DELETE CASCADE,
    FOREIGN KEY (TaskId) REFERENCES WorkTasks (Id) ON DELETE CASCADE,
    FOREIGN KEY (TaskLabourId) REFERENCES WorkTaskLabour (Id) ON DELETE CASCADE,
    FOREIGN KEY (TaskSpareId) REFERENCES WorkTaskSpares (Id) ON DELETE CASCADE,
    FOREIGN KEY (PreconfiguredReasonId) REFERENCES LookupWorkOrderPreconfiguredReasons (Id)
)
";
        }
        #endregion SqlConstants

        /// <summary>
        /// Calls run one after another on the given connection and the method begins no transaction
        /// of its own, so making the steps atomic, or recovering after a step in the middle fails,
        /// is left to the caller.
        /// </summary>
        public void RunMigration(IDbConnection cnn)
        {
            // The list names only the columns new in this step; the rest of the CREATE statement
            // goes along so the helper sees the full target definition. Three names are given
            // here, against one for each of the next three tables.
            MigrationUtils.AddColumnsInTable(
                  cnn, SqlConstants.SqlCreateTableWorkOrders, "WorkOrders",
                  new List<string>
                   {
                        "GeoLocation",
                        "AssetGeoLocation",
                        "Notes",
                    }
            );

            // Same pattern, adding only Notes to WorkTasks; dropFormer is not passed here, unlike
            // in the change-log call at the end.
            MigrationUtils.AddColumnsInTable(
                  cnn, SqlConstants.SqlCreateTableWorkTasks, "WorkTasks",
                  new List<string>
                   {
                        "Notes",
                    }
            );            
            
            // Adds Notes to the per-task offline state, again with the full definition and without
            // dropFormer.
            MigrationUtils.AddColumnsInTable(
                  cnn, SqlConstants.SqlCreateTableWorkTasksOfflineState, "WorkTasksOfflineState",
                  new List<string>
                   {
                        "Notes",
                    }
            );            
            
            // Adds Notes to the per-work-order offline state, the last of the four tables that
            // gain only a Notes column.
            MigrationUtils.AddColumnsInTable(
                  cnn, SqlConstants.SqlCreateTableWorkOrderOfflineState, "WorkOrderOfflineState",
                  new List<string>
                   {
                        "Notes",
                    }
            );

            // Placed before the change-log step, so the table that PreconfiguredReasonId
            // references exists by the time that step runs. The statement has no IF NOT EXISTS, so
            // this step expects the table to be absent.
            cnn.Execute(SqlConstants.SqlCreateTableLookupWorkOrderPreconfiguredReasons);

            // The change log is rebuilt and its former table dropped. It is the one table here whose new
            // column carries a foreign key.
            MigrationUtils.AddColumnsInTable(
                  cnn, SqlConstants.SqlCreateTableWorkOrderChangeLog, "WorkOrderChangeLog",
                  new List<string>
                   {
                        "PreconfiguredReasonId",
                    },
                  dropFormer: true
            );
        }
    }

}
