/*
 * Upgrades an existing local database so documents can be marked mandatory and carry waiver data,
 * and work orders can hold pause and resume counters. One migration entry point receives an open
 * connection and works through five tables in a fixed order. For each table it hands a helper the
 * complete target CREATE TABLE script, the table name and the column names that script introduces.
 * The scripts sit as constants in a nested static class, so each one is the full post-upgrade
 * definition of its table rather than a delta. Tables that others reference through new or
 * existing foreign keys are processed before the tables that reference them.
 */
using System;
using System.Collections.Generic;

using VelnoVel.Mobile.Plugins.Storage;


namespace VelnoVel.Mobile.WorkManager.Database.Migrations
{
    /// <summary>
    /// A data migrator with no fields, so everything it works on arrives through the connection
    /// passed to RunMigration.
    /// </summary>
    public class Migration13UpgradeToMandatoryDocuments: IDataMigrator
    {
        /// <summary>
        /// Makes five AddColumnsInTable calls in sequence on the caller's connection. Nothing here
        /// catches exceptions or opens a transaction, so a failure in one call propagates and the
        /// tables after it are not reached.
        /// </summary>
        public void RunMigration(IDbConnection cnn)
        {
            #region SqlScripts

            // SharedDocuments is handled first because the WorkOrderDocuments and
            // WorkOrderDocumentsOfflineState scripts below both declare a foreign key from
            // MandatorySharedDocumentId to SharedDocuments (Id).
            var sqlCreateTableSharedDocuments = SqlConstants.SqlCreateTableSharedDocuments;
            // The two names listed must match columns declared in the script. There, Mandatory is
            // NOT NULL with DEFAULT (0) and WaiverDescription is nullable TEXT.
            MigrationUtils.AddColumnsInTable(
                cnn, sqlCreateTableSharedDocuments, tableName: "SharedDocuments",
                newColumnNames: new List<string> { "Mandatory", "WaiverDescription" }, dropFormer:true);

            // WorkOrderDocuments comes second: it is referenced by WorkOrderDocumentsOfflineState,
            // and its own new link points at the SharedDocuments table handled just above.
            var sqlCreateTableWorkOrderDocuments = SqlConstants.SqlCreateTableWorkOrderDocuments;
            // Adds a nullable MandatorySharedDocumentId and a WaiverResult integer that defaults
            // to 0. The script declares no ON DELETE clause on the new foreign key, unlike the
            // cascading keys to WorkOrders and UserProfileConnections.
            MigrationUtils.AddColumnsInTable(
                cnn, sqlCreateTableWorkOrderDocuments, tableName: "WorkOrderDocuments",
                newColumnNames: new List<string> { "MandatorySharedDocumentId", "WaiverResult" }, dropFormer: true);

            // The offline-state table's primary key references WorkOrderDocuments (Id), which is
            // why it runs after that table.
            var sqlCreateTableWorkOrderDocumentsOfflineState = SqlConstants.SqlCreateTableWorkOrderDocumentsOfflineState;
            // Receives the same two column names, with the same types and default, as
            // WorkOrderDocuments, so the document row and its offline state can carry matching
            // mandatory and waiver values.
            MigrationUtils.AddColumnsInTable(
                cnn, sqlCreateTableWorkOrderDocumentsOfflineState, tableName: "WorkOrderDocumentsOfflineState",
                newColumnNames: new List<string> { "MandatorySharedDocumentId", "WaiverResult" }, dropFormer: true);


            // Both work order tables receive HasBeenPausedCount and HasBeenResumedCount. Unlike
            // the three document tables above, both calls pass dropFormer false.
            var sqlCreateTableWorkOrders = SqlConstants.SqlCreateTableWorkOrders;
            //NOTE: Columns in question already in WorkOrders thus dropFormer is set to false
            MigrationUtils.AddColumnsInTable(
                cnn, sqlCreateTableWorkOrders, tableName: "WorkOrders",
                newColumnNames: new List<string> {"HasBeenPausedCount",
                                                    "HasBeenResumedCount" },
                dropFormer: false);


            // WorkOrderOfflineState is keyed by WorkOrders (Id) with ON DELETE CASCADE, so it is
            // processed after WorkOrders.
            var sqlCreateTableWorkOrderOfflineState = SqlConstants.SqlCreateTableWorkOrderOfflineState;
            // Lists the same two counter names as the WorkOrders call, and its script declares
            // both as INTEGER.
            MigrationUtils.AddColumnsInTable(
                cnn, sqlCreateTableWorkOrderOfflineState, tableName: "WorkOrderOfflineState",
                newColumnNames: new List<string> {"HasBeenPausedCount",
                                                    "HasBeenResumedCount" },
                dropFormer:false);

            #endregion

        }

        /// <summary>
        /// Holds the post-upgrade CREATE TABLE text for each table touched as compile-time
        /// constants. The class is private and nested, so only this migration reads these
        /// snapshots. Each string includes every column and every key and constraint, not just the
        /// added columns.
        /// </summary>
        private static class SqlConstants
        {
            /// <summary>
            /// Target SharedDocuments layout. Rows are unique per UserProfileConnectionId and
            /// ServerId, and ON CONFLICT ROLLBACK makes a duplicate roll back the whole surrounding
            /// transaction in SQLite rather than only the failing statement. Rows are also removed
            /// along with their user profile connection.
            /// </summary>
            internal const string SqlCreateTableSharedDocuments = @"
CREATE TABLE SharedDocuments 
(
    Id                         INTEGER  PRIMARY KEY,
    ServerId                   BIGINT   NOT NULL,
    Version                    INTEGER  NOT NULL,
    UserProfileConnectionId    INTEGER  NOT NULL,
    ServerStandardDocumentId   BIGINT   NOT NULL,
    Code                       TEXT,         
    Description                TEXT,
    Name                       TEXT,
    Size                       BIGINT,
    Url                        TEXT,
    ContentVersion             INTEGER,
    FileId                     BIGINT,                    
    TemplateOption             INTEGER,
    Mandatory                  INTEGER  NOT NULL DEFAULT (0),
    WaiverDescription          TEXT,

    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE
    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK
)
";

            /// <summary>
            /// Target WorkOrderDocuments layout. Each document belongs to one work order through
            /// ParentId and is deleted with it. MandatorySharedDocumentId is an INTEGER matching
            /// the local SharedDocuments Id key, not the BIGINT ServerId. Classification is NOT
            /// NULL with default 0, and HasContent defaults to 0.
            /// </summary>
            internal const string SqlCreateTableWorkOrderDocuments = @"
CREATE TABLE WorkOrderDocuments 
(
            Id                             INTEGER       PRIMARY KEY,
            UserProfileConnectionId        INTEGER       NOT NULL,
            ServerId                       BIGINT,
            Version                        INTEGER       NOT NULL,
            ParentId                       INTEGER       NOT NULL,
            Classification                 INTEGER       NOT NULL DEFAULT (0),
            Code                           TEXT,
            Description                    TEXT,
            Name                           TEXT,                            
            Size                           BIGINT,
            Url                            TEXT,
            ContentVersion                 INTEGER,
            ServerStandardDocumentId       BIGINT,
            StandardDocumentRecordFileId   BIGINT,
            HasContent                     BOOLEAN       DEFAULT (0),
            MandatorySharedDocumentId      INTEGER,
            WaiverResult                   INTEGER DEFAULT (0),

    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE,
    FOREIGN KEY (ParentId) REFERENCES WorkOrders (Id) ON DELETE CASCADE,
    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,
    FOREIGN KEY (MandatorySharedDocumentId) REFERENCES SharedDocuments (Id) 
)
";

            /// <summary>
            /// Target offline-state layout for work order documents. WorkOrderDocumentId is the
            /// primary key, so each document has at most one offline row, and that row is removed
            /// when the document is deleted. Name is NOT NULL here, whereas it is nullable in
            /// WorkOrderDocuments.
            /// </summary>
            internal const string SqlCreateTableWorkOrderDocumentsOfflineState = @"
CREATE TABLE WorkOrderDocumentsOfflineState 
(
    WorkOrderDocumentId INT NOT NULL PRIMARY KEY,
    Name                        TEXT NOT NULL,
    Size                        BIGINT,
    MandatorySharedDocumentId   INTEGER,
    WaiverResult                INTEGER DEFAULT (0),

    FOREIGN KEY (WorkOrderDocumentId) REFERENCES WorkOrderDocuments (Id) ON DELETE CASCADE,
    FOREIGN KEY (MandatorySharedDocumentId) REFERENCES SharedDocuments (Id) 
)
";

            /// <summary>
            /// Target WorkOrderOfflineState layout, with at most one row per work order. Its lookup
            /// columns reference the same Components, FailureTypes, Failures, RepairTypes,
            /// RootCauses and TypesOfWork tables that WorkOrders references, and MobileStatus is
            /// NOT NULL as in WorkOrders. The two counters are declared INTEGER and are nullable.
            /// </summary>
            internal const string SqlCreateTableWorkOrderOfflineState = @"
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
    HasBeenPausedCount               INTEGER,
    HasBeenResumedCount              INTEGER,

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
            /// Target WorkOrders layout. Only UserProfileConnectionId, Version and MobileStatus are
            /// NOT NULL, and deleting a user profile connection cascades to its work orders. The
            /// two counters sit just before the constraints and are declared BOOLEAN. StaffId links
            /// to StaffMembers, a reference the offline-state table does not have.
            /// </summary>
            internal const string SqlCreateTableWorkOrders = @"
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
    HasBeenPausedCount                               BOOLEAN,
    HasBeenResumedCount                              BOOLEAN,
                 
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
        }
    }
}
