/*
 * Adds one column to each of three existing tables: ServerTemporaryDocumentId on work order
 * documents, the FilterByMobileStatusWorkNew filter on work order list settings, and StaffId on
 * work order offline state. RunMigration passes each table's full CREATE TABLE text, its name and
 * the new column to MigrationUtils.AddColumnsInTable, all over the same connection. The three
 * table names come from different sources: a string literal, a nameof expression and a
 * DatabaseTableNames constant.
 */
using System.Collections.Generic;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Database.Migrations;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Database.Migrations
{
    /// <summary>
    /// Implements IDataMigrator; its only entry point is RunMigration, called with an open
    /// connection.
    /// </summary>
    public class Migration17UpgradeWorkOrderDocument : IDataMigrator
    {
        /// <summary>
        /// The three calls run in order on cnn, and none of them depends on a column added by
        /// another.
        /// </summary>
        public void RunMigration(IDbConnection cnn)
        {
            // The literal "WorkOrderDocuments" has to match the name in
            // SqlCreateTableWorkOrderDocuments. The new column is TEXT, unlike ServerId and
            // ServerStandardDocumentId, which are BIGINT.
            MigrationUtils.AddColumnsInTable(cnn,
                SqlConstants.SqlCreateTableWorkOrderDocuments,
                "WorkOrderDocuments",
                new List<string>
                {
                    "ServerTemporaryDocumentId",
                });

            // nameof(WorkOrdersListSettings) gives the string "WorkOrdersListSettings", which
            // matches the table in the SQL. Renaming the model class would change this name at
            // compile time but would leave the SQL text as it is.
            MigrationUtils.AddColumnsInTable(cnn,
                SqlConstants.SqlCreateTableWorkOrdersListSettings,
                nameof(WorkOrdersListSettings),
                new List<string>
                {
                    "FilterByMobileStatusWorkNew",
                });

            // The offline state table name comes from DatabaseTableNames. The added StaffId column
            // links an offline state row to a staff member.
            MigrationUtils.AddColumnsInTable(cnn,
                SqlConstants.SqlCreateTableWorkOrderOfflineState,
                DatabaseTableNames.SqlTableNameWorkOrderOfflineState,
                new List<string> 
                {
                    "StaffId",
                });
        }

        /// <summary>
        /// Holds full table definitions that already include the columns added above. The class is
        /// private, so each migration keeps its own copy of the SQL.
        /// </summary>
        private static class SqlConstants
        {
            /// <summary>
            /// In the documents table, Classification, HasContent and WaiverResult default to 0,
            /// and the unique (UserProfileConnectionId, ServerId) pair rolls back the transaction
            /// on conflict. In the list settings table, the new filter defaults to 1 like the other
            /// status filters, while SortByMobileStatus and SearchOpen default to 0. StaffId is a
            /// nullable INTEGER that references StaffMembers without ON DELETE CASCADE, whereas the
            /// WorkOrderId key removes the offline state row when its work order is deleted.
            /// </summary>
            public const string
                SqlCreateTableWorkOrderDocuments = @"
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
            ServerTemporaryDocumentId      TEXT,

    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE,
    FOREIGN KEY (ParentId) REFERENCES WorkOrders (Id) ON DELETE CASCADE,
    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,
    FOREIGN KEY (MandatorySharedDocumentId) REFERENCES SharedDocuments (Id) 
)
",
                SqlCreateTableWorkOrdersListSettings = @"
CREATE TABLE WorkOrdersListSettings 
(
    UserProfileConnectionId                 INTEGER PRIMARY KEY,
    FilterByMobileStatusNotStarted          BOOLEAN DEFAULT (1),                    
    FilterByMobileStatusWorkStarted         BOOLEAN DEFAULT (1),
    FilterByMobileStatusAwaitingSignOff     BOOLEAN DEFAULT (1),
    FilterByMobileStatusSignedOff           BOOLEAN DEFAULT (1),                    
    SearchString                            TEXT,
    SortByMobileStatus                      BOOLEAN DEFAULT (0),
    SearchOpen                              BOOLEAN DEFAULT (0),
    FilterByMobileStatusWorkNew             BOOLEAN DEFAULT (1), 

    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE
)
",
                SqlCreateTableWorkOrderOfflineState = @"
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
    StaffId                     INTEGER,       

    FOREIGN KEY (WorkOrderId) REFERENCES WorkOrders (Id) ON DELETE CASCADE,
    FOREIGN KEY (FailedComponentId) REFERENCES Components (Id),
    FOREIGN KEY (FailureTypeId) REFERENCES FailureTypes (Id),
    FOREIGN KEY (FailureId) REFERENCES Failures (Id),
    FOREIGN KEY (RepairTypeId) REFERENCES RepairTypes (Id),
    FOREIGN KEY (RootCauseId) REFERENCES RootCauses (Id),
    FOREIGN KEY (TypeOfWorkId) REFERENCES TypesOfWork (Id),
    FOREIGN KEY (StaffId) REFERENCES StaffMembers (Id)
)
";
        }
    }
}
