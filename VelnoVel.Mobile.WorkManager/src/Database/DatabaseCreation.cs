/*
 * Builds the complete SQLite schema for a new local store on the connection it is handed.
 * CreateDatabase switches on foreign-key enforcement and runs one CREATE TABLE per constant of the
 * nested SqlConstants class, in a fixed order. CreateMigrationTable then creates
 * DatabaseMigration, stores the latest id from the resolved IDataMigrationRegistry and logs it.
 * Most tables carry a UserProfileConnectionId that cascades deletes from UserProfileConnections,
 * and work-order detail tables cascade from WorkOrders and its child tables. Some foreign keys
 * name tables created further down the sequence; SQLite accepts this because references are only
 * resolved when rows are written.
 */
using System;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Plugins.Storage;

namespace VelnoVel.Mobile.WorkManager.Database
{
    public class DatabaseCreation : IDatabaseCreation
    {
        /// <summary>
        /// Create Database
        /// </summary>
        public void CreateDatabase(IDbConnection dbConnection)
        {
            // enable foreign key constraint checking in The underlaying SQLite Database engine
            dbConnection.Execute("PRAGMA foreign_keys = ON");
            
            //  UserProfile Table as our starting point
            dbConnection.Execute(SqlConstants.SqlCreateTableUserProfiles);

            //  UserConnectionProfile Table
            dbConnection.Execute(SqlConstants.SqlCreateTableUserProfileConnections);

            //  WorkOrderListSettings Table - this is very bespoke to WorkOrders
            dbConnection.Execute(SqlConstants.SqlCreateTableWorkOrdersListSettings);

            //  Components Table
            dbConnection.Execute(SqlConstants.SqlCreateTableComponents);

            //  FailureTypes Table
            dbConnection.Execute(SqlConstants.SqlCreateTableFailureTypes);

            //  Failures Table
            dbConnection.Execute(SqlConstants.SqlCreateTableFailures);

            // RootCauses Table
            dbConnection.Execute(SqlConstants.SqlCreateTableRootCauses);

            // RepairTypes Table
            dbConnection.Execute(SqlConstants.SqlCreateTableRepairTypes);

            // TypesOfWork Table
            dbConnection.Execute(SqlConstants.SqlCreateTableTypesOfWork);

            // LookupFailureTypes Table
            dbConnection.Execute(SqlConstants.SqlCreateTableLookupFailureTypes);

            // LookupFailures Table
            dbConnection.Execute(SqlConstants.SqlCreateTableLookupFailures);

            // LookupRootCauses Table
            dbConnection.Execute(SqlConstants.SqlCreateTableLookupRootCauses);

            // LookupRepairTypes Table
            dbConnection.Execute(SqlConstants.SqlCreateTableLookupRepairTypes);

            // LookupTypesOfWork Table
            dbConnection.Execute(SqlConstants.SqlCreateTableLookupTypesOfWork);

            // StaffMembers Table
            dbConnection.Execute(SqlConstants.SqlCreateTableStaffMembers);

            // LookupStaffMembers Table
            dbConnection.Execute(SqlConstants.SqlCreateTableLookupStaffMembers);

            // WorkOrders Table
            dbConnection.Execute(SqlConstants.SqlCreateTableWorkOrders);

            // WorkOrderOfflineState Table
            dbConnection.Execute(SqlConstants.SqlCreateTableWorkOrderOfflineState);

            // WorkOrderChangeLog Table
            dbConnection.Execute(SqlConstants.SqlCreateTableWorkOrderChangeLog);

            // WorkOrderDocuments Table
            dbConnection.Execute(SqlConstants.SqlCreateTableWorkOrderDocuments);

            // WorkOrderDocumentsOfflineState Table
            dbConnection.Execute(SqlConstants.SqlCreateTableWorkOrderDocumentsOfflineState);

            // SharedDocuments Table
            dbConnection.Execute(SqlConstants.SqlCreateTableSharedDocuments);

            // Settings Table
            dbConnection.Execute(SqlConstants.SqlCreateTableSettings);

            // WorkTasks Table
            dbConnection.Execute(SqlConstants.SqlCreateTableWorkTasks);

            // WorkTasksOfflineState Table
            dbConnection.Execute(SqlConstants.SqlCreateTableWorkTasksOfflineState);

            // WorkOrderErrors Table
            dbConnection.Execute(SqlConstants.SqlCreateTableWorkOrderErrors);

            // WorkTaskLabour Table
            dbConnection.Execute(SqlConstants.SqlCreateTableWorkTaskLabour);

            // WorkTaskLabourOfflineState Table
            dbConnection.Execute(SqlConstants.SqlCreateTableWorkTaskLabourOfflineState);
                
            // Warehouses Table
            dbConnection.Execute(SqlConstants.SqlCreateTableWarehouses);
   
            // Suppliers Table
            dbConnection.Execute(SqlConstants.SqlCreateTableSuppliers);

            // Units Table
            dbConnection.Execute(SqlConstants.SqlCreateTableUnits);

            // WorkTaskSpares Table
            dbConnection.Execute(SqlConstants.SqlCreateTableWorkTaskSpares); 

            // WorkTaskSparesOfflineState Table
            dbConnection.Execute(SqlConstants.SqlCreateTableWorkTaskSparesOfflineState);
            
            // WorkOrderDocumentLaunchState Table
            dbConnection.Execute(SqlConstants.SqlCreateTableWorkOrderDocumentsLaunchState);
            
            // LookupWorkOrderPreconfiguredReasons Table
            dbConnection.Execute(SqlConstants.SqlCreateTableLookupWorkOrderPreconfiguredReasons);

            // SystemOptionsApplicableWorkOrderStatuses Table
            dbConnection.Execute(SqlConstants.SqlCreateTableSystemOptionsApplicableWorkOrderStatuses);
            
            // ListSortingColumns Table
            dbConnection.Execute(SqlConstants.SqlCreateTableListSortingColumns);
            
            // ListGroupingColumns Table
            dbConnection.Execute(SqlConstants.SqlCreateTableListGroupingColumns);

            // SyncRecordContent Table
            dbConnection.Execute(SqlConstants.SqlCreateTableSyncRecordContent);

            //  Downtime
            dbConnection.Execute(SqlConstants.SqlCreateTableWorkOrderDowntimes);
            // The offline-state table points at TimeLossReasons, which is only created two
            // statements later. SQLite allows this forward reference, and the table exists by the
            // time CreateDatabase returns.
            dbConnection.Execute(SqlConstants.SqlCreateTableWorkOrderDowntimesOfflineState);
            // LookupTimeLossReasons is not the target of any foreign key in this schema. Its rows
            // can therefore be cleared or refilled without touching downtime rows; only the
            // cascade from UserProfileConnections removes them automatically.
            dbConnection.Execute(SqlConstants.SqlCreateTableLookupTimeLossReasons);
            // Created after both downtime tables that point at it. A TimeLossReasons row still
            // named by a downtime or a downtime offline state cannot be deleted on its own,
            // because those foreign keys have no ON DELETE action.
            dbConnection.Execute(SqlConstants.SqlCreateTableTimeLossReasons);

            // SyncRecords Table
            dbConnection.Execute(SqlConstants.SqlCreateTableSyncRecords);

            //  Database Migration
            CreateMigrationTable(dbConnection);
        }

        /// <summary>
        ///  Create the Migration Table and populate it with the current MigrationDataId
        /// </summary>
        private void CreateMigrationTable(IDbConnection cnn)
        {
            // DatabaseMigration has a single nullable LastMigrationId column and no key. It is the
            // insert below, not a constraint, that gives a freshly built database exactly one row
            // here.
            cnn.Execute(SqlConstants.SqlCreateTableDatabaseMigration);

            // This depends on Mxp.IoC being able to resolve IDataMigrationRegistry when
            // CreateDatabase runs. LatestMigrationId is read once and reused for both the insert
            // and the log line, so the stored and logged values match.
            int mId = Mxp.IoC.Resolve<IDataMigrationRegistry>().LatestMigrationId;
                
            // mId is passed with the statement to fill its single ? placeholder. The row records
            // that the freshly built schema corresponds to the registry's newest migration; for
            // example, a LatestMigrationId of 12 leaves one row with LastMigrationId 12.
            cnn.Execute(SqlConstants.SqlInsertLatestDatabaseMigrationId, mId);

            // Reached only after every Execute call above has returned, so the message appears
            // only when all tables and the migration row were created without an exception.
            Mxp.Logger.Info($"Database Created with MigrationId {mId}");
        }

        /// <summary>
        /// Holds each DDL statement as a public const string, one per table, plus the migration
        /// insert. CreateDatabase decides the order in which they run, so adding a table means
        /// adding both a constant here and an Execute call there. The leading newlines and column
        /// alignment inside the strings are whitespace to SQLite.
        /// </summary>
        public static class SqlConstants
        {
            /// <summary>
            /// Per-connection component list. Id is INTEGER PRIMARY KEY, so SQLite assigns it when
            /// a row is inserted with a NULL Id. ON CONFLICT ROLLBACK means a second insert of
            /// connection 5 with ServerId 42 rolls back the whole open transaction, earlier inserts
            /// included; outside a transaction only that statement is aborted. FailedComponentId in
            /// WorkOrders and WorkOrderOfflineState points here with no ON DELETE action.
            /// </summary>
            public const string SqlCreateTableComponents = "\nCREATE TABLE Components\n(\n    Id                          INTEGER PRIMARY KEY, \n    UserProfileConnectionId     INTEGER NOT NULL,\n    ServerId                    BIGINT NOT NULL,\n    Code                        TEXT,\n    Description                 TEXT,\n\n    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,\n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE                   \n)\n";

            /// <summary>
            /// Written only by CreateMigrationTable in this class. LastMigrationId is nullable and
            /// unconstrained, so the table itself limits neither the number of rows nor their
            /// values.
            /// </summary>
            public const string SqlCreateTableDatabaseMigration =
                "\nCREATE TABLE DatabaseMigration\n(\n    LastMigrationId      INTEGER\n)\n";

            /// <summary>
            /// Same layout and conflict rule as Components. FailureId in WorkOrders and
            /// WorkOrderOfflineState refers here. Deleting the owning connection removes these rows
            /// by cascade, but deleting one row on its own is refused while a work order or offline
            /// state still names it.
            /// </summary>
            public const string SqlCreateTableFailures = "\nCREATE TABLE Failures\n(\n    Id                          INTEGER PRIMARY KEY, \n    UserProfileConnectionId     INTEGER NOT NULL,\n    ServerId                    BIGINT NOT NULL,\n    Code                        TEXT,\n    Description                 TEXT,\n\n    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,                   \n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE\n)\n";

            /// <summary>
            /// Target of FailureTypeId in WorkOrders and WorkOrderOfflineState. It has the same
            /// columns as LookupFailureTypes, but only this copy is bound by those foreign keys.
            /// </summary>
            public const string SqlCreateTableFailureTypes = "\nCREATE TABLE FailureTypes\n(\n    Id                          INTEGER PRIMARY KEY, \n    UserProfileConnectionId     INTEGER NOT NULL,\n    ServerId                    BIGINT NOT NULL,\n    Code                        TEXT,\n    Description                 TEXT,\n\n    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,\n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE                   \n)\n";

            /// <summary>
            /// Ordered column names per connection and list type. ListType and SeqNr default to 0,
            /// so rows inserted without them all land on list type 0 at position 0. There is no
            /// UNIQUE constraint, so the same ColumnName can be stored twice for one list.
            /// </summary>
            public const string SqlCreateTableListGroupingColumns = "\nCREATE TABLE ListGroupingColumns\n(\n    Id                          INTEGER PRIMARY KEY,\n    UserProfileConnectionId     INTEGER NOT NULL, \n    ListType                    INTEGER NOT NULL DEFAULT (0),\n    SeqNr                       INTEGER NOT NULL DEFAULT (0),\n    ColumnName                  TEXT NOT NULL,\n                    \n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE\n)\n";

            /// <summary>
            /// Same shape as ListGroupingColumns, plus IsAscending. SQLite stores BOOLEAN values as
            /// numbers, so a sorting column inserted without IsAscending gets the value 1.
            /// </summary>
            public const string SqlCreateTableListSortingColumns = "\nCREATE TABLE ListSortingColumns\n(\n    Id                          INTEGER PRIMARY KEY,\n    UserProfileConnectionId     INTEGER NOT NULL, \n    ListType                    INTEGER NOT NULL DEFAULT (0),\n    SeqNr                       INTEGER NOT NULL DEFAULT (0),\n    ColumnName                  TEXT NOT NULL,\n    IsAscending                 BOOLEAN DEFAULT (1),\n                    \n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE\n)\n";

            /// <summary>
            /// Unlike the other Lookup tables, it carries FailureTypeServerId. This is a server id,
            /// not a local Id, and has no foreign key, so nothing checks that a failure type with
            /// that ServerId exists.
            /// </summary>
            public const string SqlCreateTableLookupFailures = "\nCREATE TABLE LookupFailures\n(\n    Id                          INTEGER PRIMARY KEY, \n    UserProfileConnectionId     INTEGER NOT NULL,\n    ServerId                    BIGINT NOT NULL,\n    FailureTypeServerId         BIGINT,\n    Code                        TEXT,\n    Description                 TEXT,\n\n    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,                   \n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE\n)\n";

            /// <summary>
            /// Column for column the same as FailureTypes. No table in this schema references the
            /// Lookup copy, so its rows can be deleted freely; the only automatic removal is the
            /// cascade from UserProfileConnections.
            /// </summary>
            public const string SqlCreateTableLookupFailureTypes = "\nCREATE TABLE LookupFailureTypes\n(\n    Id                          INTEGER PRIMARY KEY, \n    UserProfileConnectionId     INTEGER NOT NULL,\n    ServerId                    BIGINT NOT NULL,\n    Code                        TEXT,\n    Description                 TEXT,\n\n    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,\n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE                   \n)\n";

            /// <summary>
            /// Same pattern as the other Lookup tables. The work-order foreign keys use RepairTypes
            /// instead, so no work order constrains these rows.
            /// </summary>
            public const string SqlCreateTableLookupRepairTypes = "\nCREATE TABLE LookupRepairTypes\n(\n    Id                          INTEGER PRIMARY KEY, \n    UserProfileConnectionId     INTEGER NOT NULL,\n    ServerId                    BIGINT  NOT NULL,\n    Code                        TEXT,\n    Description                 TEXT,\n\n    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,                   \n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE\n)\n";

            /// <summary>
            /// Unique per connection and ServerId, with transaction rollback on conflict. Unlike
            /// RootCauses, no other table references it.
            /// </summary>
            public const string SqlCreateTableLookupRootCauses = "\nCREATE TABLE LookupRootCauses\n(\n    Id                          INTEGER PRIMARY KEY, \n    UserProfileConnectionId     INTEGER NOT NULL,\n    ServerId                    BIGINT  NOT NULL,\n    Code                        TEXT,\n    Description                 TEXT,\n\n    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,                   \n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE\n)\n";

            /// <summary>
            /// Has no Id column, so rows are identified by the UNIQUE pair of
            /// UserProfileConnectionId and ServerId and by SQLite's hidden rowid. MyTeam is the one
            /// extra column compared with StaffMembers and holds 0, 1 or NULL.
            /// </summary>
            public const string SqlCreateTableLookupStaffMembers = "\nCREATE TABLE LookupStaffMembers\n(\n    UserProfileConnectionId     INTEGER NOT NULL,\n    ServerId                    BIGINT  NOT NULL,\n    Code                        TEXT,\n    FirstName                   TEXT,                    \n    LastName                    TEXT,                    \n    MyTeam                      BOOLEAN,                    \n                    \n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE\n    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK\n)\n";

            /// <summary>
            /// Adds per-type settings to the Code and Description that TypesOfWork keeps: Class,
            /// UserDefinedStateServerId and five Require flags. Each flag is a nullable BOOLEAN, so
            /// a row can hold 1, 0 or NULL for each.
            /// </summary>
            public const string SqlCreateTableLookupTypesOfWork = "\nCREATE TABLE LookupTypesOfWork\n(\n    Id                          INTEGER PRIMARY KEY, \n    UserProfileConnectionId     INTEGER NOT NULL,\n    ServerId                    BIGINT NOT NULL,\n    Code                        TEXT,\n    Description                 TEXT,\n    Class                       INTEGER,\n    UserDefinedStateServerId    BIGINT,\n    RequireFailedComponent      BOOLEAN,\n    RequireFailureType          BOOLEAN,\n    RequireFailure              BOOLEAN,\n    RequireRootCause            BOOLEAN,\n    RequireRepairType           BOOLEAN,\n\n    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,\n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE                   \n)\n";

            /// <summary>
            /// The one Lookup table that another table points at.
            /// WorkOrderChangeLog.PreconfiguredReasonId refers here with no ON DELETE action, so a
            /// reason cannot be deleted on its own while a change-log row cites it.
            /// </summary>
            public const string SqlCreateTableLookupWorkOrderPreconfiguredReasons = "\nCREATE TABLE LookupWorkOrderPreconfiguredReasons\n(\n    Id                          INTEGER PRIMARY KEY, \n    UserProfileConnectionId     INTEGER NOT NULL,\n    ServerId                    BIGINT  NOT NULL,\n    Code                        TEXT,\n    Description                 TEXT,\n    Classification              INTEGER,\n    SequenceNumber              INTEGER,\n\n    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,                   \n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE\n)\n";

            /// <summary>
            /// Referenced by RepairTypeId in WorkOrders and WorkOrderOfflineState. Example: if
            /// (connection 3, ServerId 7) is inserted twice in one transaction, the second insert
            /// rolls the transaction back, and the first row goes with it.
            /// </summary>
            public const string SqlCreateTableRepairTypes = "\nCREATE TABLE RepairTypes\n(\n    Id                          INTEGER PRIMARY KEY, \n    UserProfileConnectionId     INTEGER NOT NULL,\n    ServerId                    BIGINT  NOT NULL,\n    Code                        TEXT,\n    Description                 TEXT,\n\n    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,                   \n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE\n)\n";

            /// <summary>
            /// Same shape as RepairTypes. While foreign keys are enforced, RootCauseId in
            /// WorkOrders and WorkOrderOfflineState must be NULL or hold an Id from this table.
            /// </summary>
            public const string SqlCreateTableRootCauses = "\nCREATE TABLE RootCauses\n(\n    Id                          INTEGER PRIMARY KEY, \n    UserProfileConnectionId     INTEGER NOT NULL,\n    ServerId                    BIGINT  NOT NULL,\n    Code                        TEXT,\n    Description                 TEXT,\n\n    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,                   \n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE\n)\n";

            /// <summary>
            /// Per-connection key-value store: Path acts as the key, and Type and Value are text.
            /// The UNIQUE constraint allows each Path once per connection. Path is nullable, and
            /// SQLite treats NULLs as distinct, so rows with a NULL Path never conflict.
            /// </summary>
            public const string SqlCreateTableSettings = "\nCREATE TABLE Settings \n(\n    Id                          INTEGER PRIMARY KEY,\n    UserProfileConnectionId     INTEGER NOT NULL,\n    Path                        TEXT,\n    Type                        TEXT,\n    Value                       TEXT,\n\n    UNIQUE (UserProfileConnectionId, Path) ON CONFLICT ROLLBACK,\n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE\n)\n";

            /// <summary>
            /// Per-connection documents, unique by ServerId; Version and ServerStandardDocumentId
            /// are required, and Mandatory defaults to 0. MandatorySharedDocumentId in
            /// WorkOrderDocuments and WorkOrderDocumentsOfflineState points here with no ON DELETE
            /// action, so a shared document still linked from either cannot be deleted on its own.
            /// </summary>
            public const string SqlCreateTableSharedDocuments = "\nCREATE TABLE SharedDocuments \n(\n    Id                         INTEGER  PRIMARY KEY,\n    ServerId                   BIGINT   NOT NULL,\n    Version                    INTEGER  NOT NULL,\n    UserProfileConnectionId    INTEGER  NOT NULL,\n    ServerStandardDocumentId   BIGINT   NOT NULL,\n    Code                       TEXT,         \n    Description                TEXT,\n    Name                       TEXT,\n    Size                       BIGINT,\n    Url                        TEXT,\n    ContentVersion             INTEGER,\n    FileId                     BIGINT,                    \n    TemplateOption             INTEGER,\n    Mandatory                  INTEGER  NOT NULL DEFAULT (0),\n    WaiverDescription          TEXT,\n\n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE\n    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK\n)\n";

            /// <summary>
            /// Unlike LookupStaffMembers, this table has no UNIQUE constraint, so two rows with the
            /// same connection and ServerId are both accepted. WorkOrders, WorkOrderOfflineState,
            /// WorkTaskLabour and WorkTaskLabourOfflineState reference its Id with no delete
            /// action.
            /// </summary>
            public const string SqlCreateTableStaffMembers = "\nCREATE TABLE StaffMembers\n(\n    Id                          INTEGER PRIMARY KEY, \n    UserProfileConnectionId     INTEGER NOT NULL,\n    ServerId                    BIGINT  NOT NULL,\n    Code                        TEXT,\n    FirstName                   TEXT,                    \n    LastName                    TEXT,                    \n                    \n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE\n)\n";

            /// <summary>
            /// WorkTaskSpares.SupplierId references this table with ON DELETE CASCADE. Deleting
            /// supplier 9 therefore also deletes every spare that names supplier 9, and with those
            /// spares their offline states, change-log rows, errors and sync records.
            /// </summary>
            public const string SqlCreateTableSuppliers = "\nCREATE TABLE Suppliers\n(\n    Id                          INTEGER PRIMARY KEY, \n    UserProfileConnectionId     INTEGER NOT NULL,\n    ServerId                    BIGINT  NOT NULL,\n    Code                        TEXT,\n    Description                 TEXT,                    \n                    \n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE\n)\n";

            /// <summary>
            /// ServerId and WorkOrderStatusServerId are both required. Only ServerId takes part in
            /// the per-connection uniqueness, so several rows may carry the same
            /// WorkOrderStatusServerId.
            /// </summary>
            public const string SqlCreateTableSystemOptionsApplicableWorkOrderStatuses = "\nCREATE TABLE SystemOptionsApplicableWorkOrderStatuses\n(\n    Id                          INTEGER PRIMARY KEY, \n    UserProfileConnectionId     INTEGER NOT NULL,\n    ServerId                    BIGINT NOT NULL,\n    WorkOrderStatusServerId     BIGINT NOT NULL,\n    Code                        TEXT,\n    Description                 TEXT,\n\n    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,\n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE                   \n)\n";

            /// <summary>
            /// Slim counterpart of LookupTypesOfWork, with only Code and Description. TypeOfWorkId
            /// in WorkOrders and WorkOrderOfflineState points at this table.
            /// </summary>
            public const string SqlCreateTableTypesOfWork = "\nCREATE TABLE TypesOfWork\n(\n    Id                          INTEGER PRIMARY KEY, \n    UserProfileConnectionId     INTEGER NOT NULL,\n    ServerId                    BIGINT NOT NULL,\n    Code                        TEXT,\n    Description                 TEXT,\n\n    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,\n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE                   \n)\n";

            /// <summary>
            /// Same unconstrained shape as Warehouses and Suppliers. WorkTaskSpares.UnitId cascades
            /// from here, so removing a unit removes the spares that reference it.
            /// </summary>
            public const string SqlCreateTableUnits = "\nCREATE TABLE Units\n(\n    Id                          INTEGER PRIMARY KEY, \n    UserProfileConnectionId     INTEGER NOT NULL,\n    ServerId                    BIGINT  NOT NULL,\n    Code                        TEXT,\n    Description                 TEXT,                    \n                    \n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE\n)\n";

            /// <summary>
            /// Hub of the schema: in most tables, UserProfileConnectionId references Id here with
            /// ON DELETE CASCADE. Deleting connection 5 therefore clears its lookups, settings,
            /// list settings, work orders and everything below them. Each connection belongs to one
            /// UserProfiles row and is deleted with it. The authentication and server fields are
            /// plain TEXT and INTEGER columns, and IsLoggedIn defaults to 0.
            /// </summary>
            public const string SqlCreateTableUserProfileConnections = "\nCREATE TABLE UserProfileConnections \n(\n    Id                     INTEGER PRIMARY KEY,\n    UserProfileId          INTEGER NOT NULL,                      \n    Name                    TEXT,\n    ServerConnectionName            TEXT,\n    ServerVersion                   TEXT,\n    ServerUrl                       TEXT,\n    ConnectionUrl                   TEXT,\n    AuthAccessToken                 TEXT,\n    AuthRefreshToken                TEXT,\n    AuthExpires                     TEXT,\n    AuthExpiresIn                   INTEGER,\n    AuthIssued                      TEXT,\n    AuthTokenType                   TEXT,\n    SyncProfileUrl                  TEXT,\n    DiagnosticsIdentityKey          TEXT,\n    HostApplicationName             TEXT,\n    LastLogon                       BIGINT,\n    StaffMemberId                   BIGINT,\n    StaffMemberCode                 TEXT,\n    StaffMemberDescription          TEXT,\n    IsLoggedIn                      BOOLEAN DEFAULT (0 ),                   \n    UserName                        TEXT,\n    WorkOrderTypeOfWorkId           BIGINT,\n    WorkOrderTypeOfWorkCode         TEXT,\n    WorkOrderTypeOfWorkDescription  TEXT,\n\n    FOREIGN KEY (UserProfileId ) REFERENCES UserProfiles (Id) ON DELETE CASCADE\n)\n";

            /// <summary>
            /// Created first, although LastActiveConnectionId refers to UserProfileConnections,
            /// which refers back here. The column is nullable, so a profile can be inserted before
            /// any connection exists. That reference has no ON DELETE action, so a connection that
            /// a profile still names as LastActiveConnectionId cannot be deleted on its own until
            /// the column is changed or cleared.
            /// </summary>
            public const string SqlCreateTableUserProfiles = "\nCREATE TABLE UserProfiles \n(\n    Id                     INTEGER PRIMARY KEY,\n    Name                   TEXT,\n    FirstName              TEXT,\n    LastName               TEXT,\n    LastActiveConnectionId INTEGER,\n\n    FOREIGN KEY (LastActiveConnectionId) REFERENCES UserProfileConnections (Id)\n)\n";

            /// <summary>
            /// Per-connection warehouse list with no uniqueness. WorkTaskSpares.WarehouseId
            /// cascades from it, so deleting a warehouse deletes the spares that name it.
            /// </summary>
            public const string SqlCreateTableWarehouses = "\nCREATE TABLE Warehouses\n(\n    Id                          INTEGER PRIMARY KEY, \n    UserProfileConnectionId     INTEGER NOT NULL,\n    ServerId                    BIGINT  NOT NULL,\n    Code                        TEXT,\n    Description                 TEXT,                    \n                    \n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE\n)\n";

            /// <summary>
            /// Change, ChangeDate and SnapshotId are required. The task, labour, spare and downtime
            /// ids are optional and each cascades, so deleting task 4 removes only the log rows
            /// that name task 4. DocumentId has no foreign key, so it is neither checked nor
            /// cascaded. PreconfiguredReasonId has no delete action.
            /// </summary>
            public const string SqlCreateTableWorkOrderChangeLog = "\nCREATE TABLE WorkOrderChangeLog (\n    Id                      INTEGER PRIMARY KEY NOT NULL,\n    WorkOrderId             INTEGER NOT NULL,\n    TaskId                  INTEGER,\n    TaskLabourId            INTEGER,\n    Change                  INTEGER NOT NULL,\n    ChangeDate              BIGINT  NOT NULL,\n    DocumentId              INTEGER,                    \n    SnapshotId              TEXT NOT NULL,\n    GpsPosition             TEXT,\n    ChangeReason            TEXT,\n    TaskSpareId             INTEGER,\n    PreconfiguredReasonId   INTEGER,\n    WorkOrderDowntimeId     INTEGER,\n    BarCodeInputMethod      INTEGER,\n    \n    FOREIGN KEY (WorkOrderId) REFERENCES WorkOrders (Id) ON DELETE CASCADE,\n    FOREIGN KEY (TaskId) REFERENCES WorkTasks (Id) ON DELETE CASCADE,\n    FOREIGN KEY (TaskLabourId) REFERENCES WorkTaskLabour (Id) ON DELETE CASCADE,\n    FOREIGN KEY (TaskSpareId) REFERENCES WorkTaskSpares (Id) ON DELETE CASCADE,\n    FOREIGN KEY (PreconfiguredReasonId) REFERENCES LookupWorkOrderPreconfiguredReasons (Id),\n    FOREIGN KEY (WorkOrderDowntimeId) REFERENCES WorkOrderDowntimes (Id) ON DELETE CASCADE\n)\n";

            /// <summary>
            /// Attached to a work order through the required ParentId, which cascades from
            /// WorkOrders. ServerId is nullable, and SQLite treats NULLs as distinct, so any number
            /// of rows without a ServerId pass the per-connection uniqueness, while two rows with
            /// ServerId 80 on connection 2 do not. Classification, HasContent and WaiverResult
            /// default to 0.
            /// </summary>
            public const string SqlCreateTableWorkOrderDocuments = "\nCREATE TABLE WorkOrderDocuments \n(\n            Id                             INTEGER       PRIMARY KEY,\n            UserProfileConnectionId        INTEGER       NOT NULL,\n            ServerId                       BIGINT,\n            Version                        INTEGER       NOT NULL,\n            ParentId                       INTEGER       NOT NULL,\n            Classification                 INTEGER       NOT NULL DEFAULT (0),\n            Code                           TEXT,\n            Description                    TEXT,\n            Name                           TEXT,                            \n            Size                           BIGINT,\n            Url                            TEXT,\n            ContentVersion                 INTEGER,\n            ServerStandardDocumentId       BIGINT,\n            StandardDocumentRecordFileId   BIGINT,\n            HasContent                     BOOLEAN       DEFAULT (0),\n            MandatorySharedDocumentId      INTEGER,\n            WaiverResult                   INTEGER DEFAULT (0),\n            ServerTemporaryDocumentId      TEXT,\n\n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE,\n    FOREIGN KEY (ParentId) REFERENCES WorkOrders (Id) ON DELETE CASCADE,\n    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,\n    FOREIGN KEY (MandatorySharedDocumentId) REFERENCES SharedDocuments (Id) \n)\n";

            /// <summary>
            /// A bare list of document ids: DocumentId is nullable, there is no key, and the same
            /// id may appear more than once. Rows disappear when their document is deleted.
            /// </summary>
            public const string SqlCreateTableWorkOrderDocumentsLaunchState = "\nCREATE TABLE WorkOrderDocumentLaunchState\n(\n    DocumentId INTEGER,\n\n    FOREIGN KEY (DocumentId) REFERENCES WorkOrderDocuments (Id) ON DELETE CASCADE\n)";

            /// <summary>
            /// Keyed by the document's own Id, so each WorkOrderDocuments row has at most one
            /// offline row, and that row is removed with its document. Name is required here,
            /// although it is optional in the base table. MandatorySharedDocumentId follows the
            /// same no-action rule as in WorkOrderDocuments.
            /// </summary>
            public const string SqlCreateTableWorkOrderDocumentsOfflineState = "\nCREATE TABLE WorkOrderDocumentsOfflineState \n(\n    WorkOrderDocumentId INT NOT NULL PRIMARY KEY,\n    Name                        TEXT NOT NULL,\n    Size                        BIGINT,\n    MandatorySharedDocumentId   INTEGER,\n    WaiverResult                INTEGER DEFAULT (0),\n\n    FOREIGN KEY (WorkOrderDocumentId) REFERENCES WorkOrderDocuments (Id) ON DELETE CASCADE,\n    FOREIGN KEY (MandatorySharedDocumentId) REFERENCES SharedDocuments (Id) \n)\n";

            /// <summary>
            /// Classification, ErrorType and Error are required, and each target column is
            /// optional. Every reference cascades, so an error tied to work task 12 disappears when
            /// task 12, its work order or the connection is deleted.
            /// </summary>
            public const string SqlCreateTableWorkOrderErrors = "\nCREATE TABLE WorkOrderErrors \n(\n    Id                          INTEGER PRIMARY KEY,\n    UserProfileConnectionId     INTEGER NOT NULL,\n    Classification              INTEGER NOT NULL,\n    WorkOrderId                 INTEGER,\n    DocumentId                  INTEGER,\n    WorkTaskId                  INTEGER,\n    WorkTaskSpareId             INTEGER,\n    WorkTaskLabourId            INTEGER,\n    WorkOrderDowntimeId         INTEGER,\n    ErrorType                   INTEGER NOT NULL,\n    Error                       TEXT NOT NULL,    \n  \n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE,\n    FOREIGN KEY (WorkOrderId) REFERENCES WorkOrders (Id) ON DELETE CASCADE,\n    FOREIGN KEY (DocumentId) REFERENCES WorkOrderDocuments (Id) ON DELETE CASCADE,\n    FOREIGN KEY (WorkTaskId) REFERENCES WorkTasks (Id) ON DELETE CASCADE,\n    FOREIGN KEY (WorkTaskSpareId) REFERENCES WorkTaskSpares (Id) ON DELETE CASCADE,\n    FOREIGN KEY (WorkTaskLabourId) REFERENCES WorkTaskLabour (Id) ON DELETE CASCADE\n    FOREIGN KEY (WorkOrderDowntimeId) REFERENCES WorkOrderDowntimes (Id) ON DELETE CASCADE\n)\n";

            /// <summary>
            /// WorkOrderId is INTEGER PRIMARY KEY, so it doubles as the rowid, allows one offline
            /// row per work order and is deleted with that order. It repeats a subset of WorkOrders
            /// columns, with MobileStatus required. It adds Signature as a BLOB, SignatureName,
            /// IsMine and AssetLookupFreeText. Its lookup ids reference the non-Lookup tables with
            /// no delete action.
            /// </summary>
            public const string SqlCreateTableWorkOrderOfflineState = "\nCREATE TABLE WorkOrderOfflineState \n(\n    WorkOrderId                 INTEGER NOT NULL PRIMARY KEY,\n    WorkStartedOn               BIGINT,\n    CompletedOn                 BIGINT,\n    ContractorWorkPerformed     TEXT,\n    MobileStatus                INTEGER NOT NULL,\n    Code                        TEXT,\n    Signature                   BLOB,\n    SignatureName               TEXT,\n    ServerAssetId               BIGINT,\n    AssetCode                   TEXT,\n    AssetDescription            TEXT,\n    AssetSerialNumber           TEXT,\n    AssetBarcode                TEXT,\n    AssetLookupFreeText         TEXT,            \n    WorkRequired                TEXT,\n    IsMine                      BOOLEAN,\n    FailedComponentId           INTEGER,                 \n    FailureTypeId               INTEGER,       \n    FailureId                   INTEGER,       \n    RepairTypeId                INTEGER,       \n    RootCauseId                 INTEGER,       \n    Notes                       TEXT,\n    TypeOfWorkId                INTEGER,       \n    HasBeenPausedCount          INTEGER,\n    HasBeenResumedCount         INTEGER,\n    LatestStartedResumedDate    BIGINT,\n    StaffId                     INTEGER,       \n\n    FOREIGN KEY (WorkOrderId) REFERENCES WorkOrders (Id) ON DELETE CASCADE,\n    FOREIGN KEY (FailedComponentId) REFERENCES Components (Id),\n    FOREIGN KEY (FailureTypeId) REFERENCES FailureTypes (Id),\n    FOREIGN KEY (FailureId) REFERENCES Failures (Id),\n    FOREIGN KEY (RepairTypeId) REFERENCES RepairTypes (Id),\n    FOREIGN KEY (RootCauseId) REFERENCES RootCauses (Id),\n    FOREIGN KEY (TypeOfWorkId) REFERENCES TypesOfWork (Id),\n    FOREIGN KEY (StaffId) REFERENCES StaffMembers (Id)\n)\n";

            /// <summary>
            /// One row per work order on a connection. Version and MobileStatus are required;
            /// ServerId is nullable and, unlike in WorkTasks, not unique. Date-like columns such as
            /// CompleteBy and WorkStartedOn are BIGINT. Deleting an order cascades to its
            /// documents, tasks, labour, spares, downtimes, offline state, change log, errors and
            /// sync records. Its own references to staff, components, failures, repair, root cause
            /// and type of work have no delete action.
            /// </summary>
            public const string SqlCreateTableWorkOrders = "\nCREATE TABLE WorkOrders \n(\n    Id                                          INTEGER PRIMARY KEY,\n    UserProfileConnectionId                     INTEGER NOT NULL,    \n    ServerId                                    BIGINT,    \n    Version                                     INTEGER NOT NULL,\n    MobileStatus                                INTEGER NOT NULL,\n    Code                                        TEXT,\n    WorkRequired                                TEXT,\n    ContractorWorkPerformed                     TEXT,\n    ServerWorkOrderStatusId                     BIGINT,\n    WorkOrderStatusCode                         TEXT,\n    WorkOrderStatusDescription                  TEXT,\n    WorkOrderStatusBaseStatus                   INTEGER,\n    AssetBarcode                                TEXT,\n    AssetCode                                   TEXT,\n    AssetDescription                            TEXT,\n    AssetSerialNumber                           TEXT,\n    ServerAssetId                               BIGINT,\n    AssetTreePath                               TEXT,            \n    CompleteBy                                  BIGINT,\n    CompletedOn                                 BIGINT,\n    Requester                                   TEXT,\n    Contact                                     TEXT,\n    Email                                       TEXT,\n    IsActive                                    INTEGER,\n    LocationCode                                TEXT,\n    LocationDescription                         TEXT,\n    Phone                                       TEXT,\n    RequiredBy                                  BIGINT,\n    ServerSiteId                                BIGINT,\n    SiteCode                                    TEXT,\n    SiteDescription                             TEXT,\n    StaffId                                     INT,\n    WorkStartedOn                               BIGINT,                    \n    SiteAddressLine1                            TEXT,\n    SiteAddressLine2                            TEXT,\n    SiteAddressLine3                            TEXT,\n    SiteContact1                                TEXT,\n    SiteContact1Email                           TEXT,\n    SiteContact1Mobile                          TEXT,\n    SiteContact1Phone                           TEXT,\n    SiteContact2                                TEXT,\n    SiteContact2Email                           TEXT,\n    SiteContact2Mobile                          TEXT,\n    SiteContact2Phone                           TEXT,\n    SiteEmail                                   TEXT,\n    SitePhone                                   TEXT,\n    GeneralLedgerCode                           TEXT,\n    GeneralLedgerDescription                    TEXT,\n    ImportanceCode                              TEXT,\n    ImportanceDescription                       TEXT,\n    FailedComponentId                           INTEGER,                        \n    FailureTypeId                               INTEGER,       \n    FailureId                                   INTEGER,       \n    RepairTypeId                                INTEGER,       \n    RootCauseId                                 INTEGER,\n    GeoLocation                                 TEXT,\n    AssetGeoLocation                            TEXT,\n    Notes                                       TEXT,\n    TypeOfWorkId                                INTEGER,\n    SiteGeoLocation                             TEXT,\n    ImportanceWeight                            INTEGER,\n    AssetLocationGeoLocation                    TEXT,\n    OriginatorContactCode                       TEXT,\n    ReceivedOn                                  BIGINT,\n    ParentWorkOrderCode                         TEXT,\n    ParentWorkOrderDescription                  TEXT,\n    IsPermitRequired                            INT,\n    IsScheduled                                 INT,\n    EventCode                                   TEXT,\n    EventDescription                            TEXT,\n    IntervalCode                                TEXT,\n    DurationInDays                              INT,\n    EstimatedDurationInMinutes                  INT,\n    EstimatedDowntimeInMinutes                  INT,\n    MotionType                                  INT,\n    MotionTypeDescription                       TEXT,\n    SectionCode                                 TEXT,\n    SectionDescription                          TEXT,\n    TradeCode                                   TEXT,\n    TradeDescription                            TEXT,\n    CostCentreCode                              TEXT,\n    CostCentreDescription                       TEXT,\n    ProgressPercentage                          DOUBLE,\n    PermitNumber                                TEXT,\n    ProposalNumber                              TEXT,\n    Investigated                                INT,\n    InvestigatedOn                              BIGINT,\n    InvestigatedByUserCode                      TEXT,\n    InvestigatedByUserDescription               TEXT,\n    Approved                                    INT,\n    ApprovedOn                                  BIGINT,\n    ApprovedByUserCode                          TEXT,\n    ApprovedByUserDescription                   TEXT,\n    WorkClassification1ValueCode                TEXT,\n    WorkClassification1ValueDescription         TEXT,\n    WorkClassification2ValueCode                TEXT,\n    WorkClassification2ValueDescription         TEXT,\n    WorkClassification3ValueCode                TEXT,\n    WorkClassification3ValueDescription         TEXT,\n    WorkClassification4ValueCode                TEXT,\n    WorkClassification4ValueDescription         TEXT,\n    WorkClassification5ValueCode                TEXT,\n    WorkClassification5ValueDescription         TEXT,\n    TaskClassification1ValueCode                TEXT,\n    TaskClassification1ValueDescription         TEXT,\n    TaskClassification2ValueCode                TEXT,\n    TaskClassification2ValueDescription         TEXT,\n    TaskClassification3ValueCode                TEXT,\n    TaskClassification3ValueDescription         TEXT,\n    TaskClassification4ValueCode                TEXT,\n    TaskClassification4ValueDescription         TEXT,\n    TaskClassification5ValueCode                TEXT,\n    TaskClassification5ValueDescription         TEXT,\n    TaskClassification6ValueCode                TEXT,\n    TaskClassification6ValueDescription         TEXT,\n    TaskClassification7ValueCode                TEXT,\n    TaskClassification7ValueDescription         TEXT,\n    TaskClassification8ValueCode                TEXT,\n    TaskClassification8ValueDescription         TEXT,\n    Priority                                    DOUBLE,\n    PlanningAndSchedulingStatus                 INT,\n    NumberOfTimesScheduled                      INT,\n    EventWorkOrdersEventCode                    TEXT,\n    EventWorkOrdersEventDescription             TEXT,\n    ServiceLevelAgreementCode                   TEXT,\n    GeographicDataReferenceAssetCode            TEXT,\n    GeographicDataReferenceAssetDescription     TEXT,\n    GeographicDataMeasurementUnitCode           TEXT,\n    GeographicDataMeasurementUnitDescription    TEXT,\n    GeographicDataStartPosition                 TEXT,\n    GeographicDataEndPosition                   TEXT,\n    GeographicDataLength                        DOUBLE,\n    GeographicDataNotes                         TEXT,\n    StartOnDate                                 BIGINT,\n    HasBeenPausedCount                          INTEGER,\n    HasBeenResumedCount                         INTEGER,\n    LatestStartedResumedDate                    BIGINT,\n                 \n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE,\n    FOREIGN KEY (StaffId) REFERENCES StaffMembers (Id),\n    FOREIGN KEY (FailedComponentId) REFERENCES Components (Id),\n    FOREIGN KEY (FailureTypeId) REFERENCES FailureTypes (Id),\n    FOREIGN KEY (FailureId) REFERENCES Failures (Id),\n    FOREIGN KEY (RepairTypeId) REFERENCES RepairTypes (Id),\n    FOREIGN KEY (RootCauseId) REFERENCES RootCauses (Id),\n    FOREIGN KEY (TypeOfWorkId) REFERENCES TypesOfWork (Id)\n)\n";

            /// <summary>
            /// UserProfileConnectionId is the primary key, so each connection has at most one row.
            /// Inserting just the connection id sets all five FilterByMobileStatus flags to 1, sets
            /// SortByMobileStatus and SearchOpen to 0, and leaves SearchString NULL.
            /// </summary>
            public const string SqlCreateTableWorkOrdersListSettings = "\nCREATE TABLE WorkOrdersListSettings \n(\n    UserProfileConnectionId                 INTEGER PRIMARY KEY,\n    FilterByMobileStatusNotStarted          BOOLEAN DEFAULT (1),                    \n    FilterByMobileStatusWorkStarted         BOOLEAN DEFAULT (1),\n    FilterByMobileStatusAwaitingSignOff     BOOLEAN DEFAULT (1),\n    FilterByMobileStatusSignedOff           BOOLEAN DEFAULT (1),                    \n    SearchString                            TEXT,\n    SortByMobileStatus                      BOOLEAN DEFAULT (0),\n    SearchOpen                              BOOLEAN DEFAULT (0),\n    FilterByMobileStatusWorkNew             BOOLEAN DEFAULT (1), \n\n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE\n)\n";

            /// <summary>
            /// WorkOrderId is required; ParentId is optional, so a NULL ParentId leaves the entry
            /// attached to the order alone. Deleting either parent cascades.
            /// EstimatedDurationInMinutes, NormalTime and Overtime1 to Overtime3 are NOT NULL with
            /// no default, so every insert must supply them. StaffMemberId has no delete action.
            /// </summary>
            public const string SqlCreateTableWorkTaskLabour = "\nCREATE TABLE WorkTaskLabour\n(\n    Id                              INTEGER PRIMARY KEY,\n    UserProfileConnectionId         INTEGER NOT NULL,\n    ServerId                        BIGINT,\n    Version                         INTEGER NOT NULL,\n    WorkOrderId                     INTEGER NOT NULL,\n    ParentId                        INTEGER,\n    StaffMemberId                   INTEGER,\n    EstimatedDurationInMinutes      INT NOT NULL,\n    PerformedOn                     BIGINT,\n    NormalTime                      INTEGER NOT NULL,\n    Overtime1                       INTEGER NOT NULL,\n    Overtime2                       INTEGER NOT NULL,\n    Overtime3                       INTEGER NOT NULL,\n\n    FOREIGN KEY (ParentId) REFERENCES WorkTasks (Id) ON DELETE CASCADE,\n    FOREIGN KEY (StaffMemberId) REFERENCES StaffMembers (Id),\n    FOREIGN KEY (WorkOrderId) REFERENCES WorkOrders (Id) ON DELETE CASCADE,\n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE\n)\n";

            /// <summary>
            /// One row per labour entry, keyed by WorkTaskLabourId and deleted with it. Here only
            /// EstimatedDurationInMinutes is required, and the four time columns may be NULL,
            /// unlike in WorkTaskLabour.
            /// </summary>
            public const string SqlCreateTableWorkTaskLabourOfflineState = "\nCREATE TABLE WorkTaskLabourOfflineState\n(\n    WorkTaskLabourId                INT NOT NULL PRIMARY KEY, \n    StaffMemberId                   INTEGER,\n    EstimatedDurationInMinutes      INTEGER NOT NULL,\n    PerformedOn                     BIGINT,\n    NormalTime                      INTEGER,\n    Overtime1                       INTEGER,\n    Overtime2                       INTEGER,\n    Overtime3                       INTEGER,\n\n    FOREIGN KEY (WorkTaskLabourId) REFERENCES WorkTaskLabour ( Id)  ON DELETE CASCADE,                  \n    FOREIGN KEY (StaffMemberId) REFERENCES StaffMembers (Id)\n)\n";

            /// <summary>
            /// ParentId and ServerId are required, and ServerId is unique per connection. As SQLite
            /// treats NULLs as distinct, the four-column UNIQUE rejects a row only when all four
            /// values are non-null and match; for example, (7, 100, 3, 2) inserted twice. Both
            /// conflicts roll back the open transaction. Meter data, monitoring-point bounds and
            /// follow-up trigger flags are stored on the task row itself.
            /// </summary>
            public const string SqlCreateTableWorkTasks = "\nCREATE TABLE WorkTasks \n(\n    Id                          INTEGER PRIMARY KEY,\n    UserProfileConnectionId     INTEGER NOT NULL,\n    ServerId                    BIGINT NOT NULL,\n    Version                     INTEGER NOT NULL,\n    ParentId                    INTEGER NOT NULL,\n    AssetSeqNumPath             TEXT,\n    AssetTaskCode               TEXT,\n    AssetTaskDescription        TEXT,\n    AssetTaskDescriptionLong    TEXT,\n    AssetTaskId                 BIGINT,\n    CompletedOn                 BIGINT,\n    CompletedOnMeterReading     BIGINT,\n    ComponentPath               TEXT,\n    ComponentSeqNumPath         TEXT,\n    FollowUpTaskId              BIGINT,\n    InspectionPassed            BOOLEAN,\n    IsComplete                  BOOLEAN,\n    IsReadingRequired           BOOLEAN,\n    MonitoringPointReadingId    BIGINT,\n    MonitoringPointReadingValue BIGINT,\n    SequenceNumber              INTEGER,\n    SubTaskId                   BIGINT,\n    TaskAssetCode               TEXT,\n    TaskAssetDescription        TEXT,\n    TaskComponentCode           TEXT,\n    TaskComponentDescription    TEXT,\n    TaskIsInspection            BOOLEAN,\n    TaskIsMandatory             BOOLEAN,\n    TaskMeterCode               TEXT,\n    TaskMeterDescription        TEXT,\n    TaskMeterId                 BIGINT,\n    TaskMonitoringPointId       BIGINT,\n    TaskMonitoringPointCode     TEXT,\n    TaskMonitoringPointDescription    TEXT,\n    AssetTaskSequenceNumber     INTEGER,\n    FollowUpTaskSequenceNumber  INTEGER,\n    SubTaskSequenceNumber       INTEGER,\n    TaskSchedulingKind          INTEGER,\n    TaskSchedulingMethod        INTEGER,\n    FollowUpWorkOrderId         BIGINT,\n    AssetPath                   TEXT,\n    MonitoringPointUnitOfMeasurementCode       TEXT,\n    MeterReadingUnitOfMeasurementCode          TEXT,\n\n    MonitoringPointTypeBoundsBasedOnReferenceValue    BOOLEAN,\n    MonitoringPointTypeHasLowerCriticalBound          BOOLEAN,\n    MonitoringPointTypeHasLowerWarningBound           BOOLEAN,\n    MonitoringPointTypeHasUpperCriticalBound          BOOLEAN,\n    MonitoringPointTypeHasUpperWarningBound           BOOLEAN,\n\n    FollowUpTaskTriggerWhenLower2Exceeded    BOOLEAN,\n    FollowUpTaskTriggerWhenLower1Exceeded    BOOLEAN,\n    FollowUpTaskTriggerWhenUpper1Exceeded    BOOLEAN,\n    FollowUpTaskTriggerWhenUpper2Exceeded    BOOLEAN,\n\n    MonitoringPointLowerCriticalBound    BIGINT,\n    MonitoringPointLowerWarningBound     BIGINT,\n    MonitoringPointUpperCriticalBound    BIGINT,\n    MonitoringPointUpperWarningBound     BIGINT,\n    Notes                       TEXT,\n    TaskIsNonUsageBasedReadingRequired BOOLEAN,\n    TaskAssetBarcode            TEXT,\n\n    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,\n    UNIQUE (ParentId, AssetTaskId, FollowUpTaskId, SubTaskId) ON CONFLICT ROLLBACK,\n    FOREIGN KEY (ParentId) REFERENCES WorkOrders (Id) ON DELETE CASCADE,\n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE\n)\n";

            /// <summary>
            /// WorkTaskId is required but is neither a key nor unique, so several rows can exist
            /// for one task, and all of them are deleted with the task. It holds the completion,
            /// inspection, reading and notes columns of WorkTasks.
            /// </summary>
            public const string SqlCreateTableWorkTasksOfflineState = "\nCREATE TABLE WorkTasksOfflineState\n(\n    WorkTaskId                  INTEGER NOT NULL,\n    CompletedOn                 BIGINT,\n    CompletedOnMeterReading     BIGINT,\n    InspectionPassed            BOOLEAN,\n    IsComplete                  BOOLEAN,\n    MonitoringPointReadingValue BIGINT,\n    Notes                       TEXT,\n \n    FOREIGN KEY (WorkTaskId) REFERENCES WorkTasks (Id)  ON DELETE CASCADE                  \n)\n";

            /// <summary>
            /// Version and ItemType are required; the quantities and UnitPrice are DOUBLE.
            /// ParentId, WorkOrderId, WarehouseId, SupplierId and UnitId all cascade, so deleting
            /// any one of those parents deletes the spare. UNIQUE (ParentId, ServerId) binds only
            /// rows where both are non-null, so spares without a ServerId never clash.
            /// </summary>
            public const string SqlCreateTableWorkTaskSpares = "\nCREATE TABLE WorkTaskSpares\n(\n    Id                          INTEGER PRIMARY KEY,\n    UserProfileConnectionId     INTEGER NOT NULL,\n    ServerId                    BIGINT,\n    Version                     INTEGER NOT NULL,\n    ParentId                    INTEGER,\n    ItemCode                    TEXT,\n    ItemDescription             TEXT,\n    ItemType                    INT NOT NULL,                    \n    SupplierId                  INTEGER,                    \n    QuantityRequired            DOUBLE,\n    QuantityUsed                DOUBLE,\n    QuantityApproved            DOUBLE,\n    UnitPrice                   DOUBLE,\n    WorkOrderId                 INTEGER,\n    UnitId                      INTEGER,                    \n    WarehouseId                 INTEGER,                    \n    WarehouseItemServerId       BIGINT,                      \n    SourceCurrencyServerId      BIGINT,                    \n    SourceCurrencyCode          TEXT,                    \n                   \n    FOREIGN KEY (ParentId) REFERENCES WorkTasks (Id)  ON DELETE CASCADE,\n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE,\n    FOREIGN KEY (WorkOrderId) REFERENCES WorkOrders (Id) ON DELETE CASCADE,\n    FOREIGN KEY (WarehouseId) REFERENCES Warehouses (Id)  ON DELETE CASCADE,\n    FOREIGN KEY (SupplierId) REFERENCES Suppliers (Id)  ON DELETE CASCADE,\n    FOREIGN KEY (UnitId) REFERENCES Units (Id)  ON DELETE CASCADE,\n    UNIQUE (ParentId, ServerId)  ON CONFLICT ROLLBACK\n)\n";

            /// <summary>
            /// WorkTaskSpareId is INTEGER PRIMARY KEY, so there is at most one offline row per
            /// spare, and it is deleted with that spare. It holds the three quantities and the unit
            /// price.
            /// </summary>
            public const string SqlCreateTableWorkTaskSparesOfflineState = "\nCREATE TABLE WorkTaskSparesOfflineState\n(\n    WorkTaskSpareId                INTEGER NOT NULL PRIMARY KEY, \n    QuantityRequired               DOUBLE,\n    QuantityUsed                   DOUBLE,\n    QuantityApproved               DOUBLE,\n    UnitPrice                      DOUBLE,\n\n    FOREIGN KEY (WorkTaskSpareId) REFERENCES WorkTaskSpares (Id)  ON DELETE CASCADE\n)\n";

            /// <summary>
            /// Each row holds a required BLOB for one SyncRecords row and is deleted with it. The
            /// table is created before SyncRecords; SQLite allows the forward reference, and both
            /// tables exist once CreateDatabase finishes. SyncRecordId is neither a key nor unique.
            /// </summary>
            public const string SqlCreateTableSyncRecordContent = "\n\nCREATE TABLE SyncRecordContent  \n(\n    SyncRecordId            INTEGER NOT NULL,\n    Content                 BLOB NOT NULL,    --  Content will be json serialized SyncRecord\n\n    FOREIGN KEY (SyncRecordId) REFERENCES SyncRecords (Id) ON DELETE CASCADE\n)";

            /// <summary>
            /// WorkOrderId is required, and the document, task, labour, spare and downtime ids are
            /// optional. Every reference cascades, so a sync record is removed when any entity it
            /// names is deleted, and its SyncRecordContent rows go with it.
            /// </summary>
            public const string SqlCreateTableSyncRecords = "\n\nCREATE TABLE SyncRecords \n(\n    Id                      INTEGER PRIMARY KEY NOT NULL,\n    WorkOrderId             INTEGER NOT NULL,\n    DocumentId              INTEGER,    \n    TaskId                  INTEGER,\n    TaskLabourId            INTEGER,\n    TaskSpareId             INTEGER,\n    WorkOrderDowntimeId     INTEGER,\n    \n    FOREIGN KEY (WorkOrderId) REFERENCES WorkOrders (Id) ON DELETE CASCADE,\n    FOREIGN KEY (DocumentId) REFERENCES WorkOrderDocuments (Id) ON DELETE CASCADE,    \n    FOREIGN KEY (TaskId) REFERENCES WorkTasks (Id) ON DELETE CASCADE,\n    FOREIGN KEY (TaskLabourId) REFERENCES WorkTaskLabour (Id) ON DELETE CASCADE,\n    FOREIGN KEY (TaskSpareId) REFERENCES WorkTaskSpares (Id) ON DELETE CASCADE\n    FOREIGN KEY (WorkOrderDowntimeId) REFERENCES WorkOrderDowntimes (Id) ON DELETE CASCADE\n)";

            /// <summary>
            /// ParentId is required and cascades from WorkOrders. TimeLossReasonId has no delete
            /// action. Duration is stored in its own column rather than derived from DownFrom and
            /// DownTo. ServerId is nullable, so the per-connection uniqueness binds only rows that
            /// have a ServerId.
            /// </summary>
            public const string SqlCreateTableWorkOrderDowntimes =
                "\nCREATE TABLE WorkOrderDowntimes \n(\n    Id                          INTEGER PRIMARY KEY,\n    UserProfileConnectionId     INTEGER NOT NULL,\n    ServerId                    BIGINT,\n    Version                     INTEGER NOT NULL,\n    ParentId                    INTEGER NOT NULL,\n    TimeLossReasonId            INTEGER,\n    DownFrom                    BIGINT,\n    DownTo                      BIGINT,\n    Duration                    INTEGER,\n    Notes                       TEXT,\n\n    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,\n    FOREIGN KEY (ParentId) REFERENCES WorkOrders (Id) ON DELETE CASCADE,\n    FOREIGN KEY (TimeLossReasonId) REFERENCES TimeLossReasons (Id)\n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE\n)\n";

            /// <summary>
            /// Holds the reason, period, duration and notes columns of a downtime.
            /// WorkOrderDowntimeId is required but not unique, and rows are removed with their
            /// downtime. TimeLossReasonId references TimeLossReasons with no delete action.
            /// </summary>
            public const string SqlCreateTableWorkOrderDowntimesOfflineState =
                "\nCREATE TABLE WorkOrderDowntimesOfflineState\n(\n    WorkOrderDowntimeId         INTEGER NOT NULL,\n    TimeLossReasonId            INTEGER,\n    DownFrom                    BIGINT,\n    DownTo                      BIGINT,\n    Duration                    INTEGER,\n    Notes                       TEXT,\n \n    FOREIGN KEY (WorkOrderDowntimeId) REFERENCES WorkOrderDowntimes (Id)  ON DELETE CASCADE                  \n    FOREIGN KEY (TimeLossReasonId) REFERENCES TimeLossReasons (Id)\n )\n";

            /// <summary>
            /// Standard Lookup layout: a required ServerId that is unique per connection, rollback
            /// on conflict, and rows that cascade from the connection.
            /// </summary>
            public const string SqlCreateTableLookupTimeLossReasons =
                "\nCREATE TABLE LookupTimeLossReasons\n(\n    Id                          INTEGER PRIMARY KEY, \n    UserProfileConnectionId     INTEGER NOT NULL,\n    ServerId                    BIGINT NOT NULL,\n    Code                        TEXT,\n    Description                 TEXT,\n\n    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,\n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE                   \n)\n";

            /// <summary>
            /// Same layout as LookupTimeLossReasons; this is the table that the TimeLossReasonId
            /// columns of both downtime tables reference.
            /// </summary>
            public const string SqlCreateTableTimeLossReasons =
                "\nCREATE TABLE TimeLossReasons\n(\n    Id                          INTEGER PRIMARY KEY, \n    UserProfileConnectionId     INTEGER NOT NULL,\n    ServerId                    BIGINT NOT NULL,\n    Code                        TEXT,\n    Description                 TEXT,\n\n    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,\n    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE                   \n)\n";

            /// <summary>
            /// Takes a single positional ? parameter, bound to the id that CreateMigrationTable
            /// passes. It runs once per database creation, so DatabaseMigration starts with one
            /// row.
            /// </summary>
            public const string SqlInsertLatestDatabaseMigrationId =
                "\nINSERT INTO DatabaseMigration (LastMigrationId) VALUES (?)\n";
        }
    }
}
