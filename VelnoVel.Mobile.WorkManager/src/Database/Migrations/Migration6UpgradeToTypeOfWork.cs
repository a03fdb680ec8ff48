/*
 * Upgrades the local SQLite schema to carry types of work. Three new tables are created first, and
 * then new columns are brought into WorkOrders, WorkOrderOfflineState and UserProfileConnections.
 * Each AddColumnsInTable call gets three things: the table's complete CREATE TABLE text from the
 * nested SqlConstants class, the table name, and the names of the columns that are new at this
 * step. Every definition there therefore already lists those new columns. All statements run one
 * after another on the connection that the caller passes in, with the table creations before the
 * column additions.
 */
using VelnoVel.Mobile.Plugins.Storage;
using System.Collections.Generic;

namespace VelnoVel.Mobile.WorkManager.Database.Migrations
{
    /// <summary>
    /// One step in the chain of IDataMigrator upgrades. It holds no fields, so all of its work
    /// happens inside RunMigration.
    /// </summary>
    public class Migration6UpgradeToTypeOfWork : IDataMigrator
    {
        /// <summary>
        /// Runs plain DDL through Execute and hands the column changes to MigrationUtils. None of
        /// the three CREATE TABLE statements uses IF NOT EXISTS, so each one fails on a database
        /// that already has that table. The step expects to meet a schema without them.
        /// </summary>
        public void RunMigration(IDbConnection cnn)
        {
            // create the type of work lookup, the types of work and the applicable work order statuses tables
            cnn.Execute(SqlConstants.SqlCreateTableLookupTypesOfWork);
            // TypesOfWork is created before the column additions below because the new
            // TypeOfWorkId columns in WorkOrders and WorkOrderOfflineState declare a foreign key
            // to TypesOfWork (Id).
            cnn.Execute(SqlConstants.SqlCreateTableTypesOfWork);
            // Like the two tables above, this one is scoped by UserProfileConnectionId and unique
            // per ServerId within a connection. Each row also carries a required
            // WorkOrderStatusServerId.
            cnn.Execute(SqlConstants.SqlCreateTableSystemOptionsApplicableWorkOrderStatuses);

            // The list names only TypeOfWorkId, which is the one column in
            // SqlCreateTableWorkOrders that is new at this step. Every other column in that
            // definition is one WorkOrders already had.
            MigrationUtils.AddColumnsInTable(cnn, SqlConstants.SqlCreateTableWorkOrders, "WorkOrders", new List<string>{"TypeOfWorkId"}, null, false);

            // Two columns are new here. TypeOfWorkId comes near the end of
            // SqlCreateTableWorkOrderOfflineState and references TypesOfWork. Code sits just after
            // MobileStatus.
            MigrationUtils.AddColumnsInTable(cnn, SqlConstants.SqlCreateTableWorkOrderOfflineState, "WorkOrderOfflineState",
                                                  new List<string> { "TypeOfWorkId", "Code" }, null, false);

            // The three WorkOrderTypeOfWork columns are the last three columns of
            // SqlCreateTableUserProfileConnections. WorkOrderTypeOfWorkId is a BIGINT with no
            // foreign key, so the database does not tie it to any TypesOfWork row.
            MigrationUtils.AddColumnsInTable(cnn, SqlConstants.SqlCreateTableUserProfileConnections, "UserProfileConnections",
                                                new List<string> { "WorkOrderTypeOfWorkId", "WorkOrderTypeOfWorkCode", "WorkOrderTypeOfWorkDescription" }, null, false);
        }


        /// <summary>
        /// Schema text as it stands at this migration, private to the class, so the definitions
        /// handed to MigrationUtils are the ones for this step.
        /// </summary>
        private static class SqlConstants
        {
            /// <summary>
            /// Writing a second row with the same UserProfileConnectionId and ServerId makes SQLite
            /// roll back the whole current transaction, because of ON CONFLICT ROLLBACK. When
            /// foreign key enforcement is on, deleting the owning UserProfileConnections row
            /// removes these rows. Id is an INTEGER PRIMARY KEY, so it aliases the rowid.
            /// </summary>
            public const string SqlCreateTableLookupTypesOfWork =
            @"
CREATE TABLE LookupTypesOfWork
(
    Id                          INTEGER PRIMARY KEY, 
    UserProfileConnectionId     INTEGER NOT NULL,
    ServerId                    BIGINT NOT NULL,
    Code                        TEXT,
    Description                 TEXT,
    Class                       INTEGER,
    UserDefinedStateServerId    BIGINT,
    RequireFailedComponent      BOOLEAN,
    RequireFailureType          BOOLEAN,
    RequireFailure              BOOLEAN,
    RequireRootCause            BOOLEAN,
    RequireRepairType           BOOLEAN,

    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,
    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE                   
)
";
            /// <summary>
            /// Same keying and cascade rules as LookupTypesOfWork, but with only Code and
            /// Description. This is the table that the new TypeOfWorkId foreign keys point at.
            /// </summary>
            public const string SqlCreateTableTypesOfWork =
            @"
CREATE TABLE TypesOfWork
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
            /// Full WorkOrders definition for this step. TypeOfWorkId is the last column and the
            /// last foreign key, and it has no NOT NULL, so a work order may have no type of work.
            /// </summary>
            public const string SqlCreateTableWorkOrders =
            @"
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
    TypeOfWorkId                INTEGER,
                    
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

            // allowed status lookup list
            public const string SqlCreateTableSystemOptionsApplicableWorkOrderStatuses =
            @"
CREATE TABLE SystemOptionsApplicableWorkOrderStatuses
(
    Id                          INTEGER PRIMARY KEY, 
    UserProfileConnectionId     INTEGER NOT NULL,
    ServerId                    BIGINT NOT NULL,
    WorkOrderStatusServerId     BIGINT NOT NULL,
    Code                        TEXT,
    Description                 TEXT,

    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,
    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE                   
)
";

            /// <summary>
            /// WorkOrderId is both the primary key and a cascading foreign key to WorkOrders. Each
            /// work order therefore has at most one offline state row, and that row is deleted
            /// along with the work order.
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

    FOREIGN KEY (WorkOrderId) REFERENCES WorkOrders (Id) ON DELETE CASCADE,
    FOREIGN KEY (FailedComponentId) REFERENCES Components (Id),
    FOREIGN KEY (FailureTypeId) REFERENCES FailureTypes (Id),
    FOREIGN KEY (FailureId) REFERENCES Failures (Id),
    FOREIGN KEY (RepairTypeId) REFERENCES RepairTypes (Id),
    FOREIGN KEY (RootCauseId) REFERENCES RootCauses (Id),
    FOREIGN KEY (TypeOfWorkId) REFERENCES TypesOfWork (Id),

    -- if AssetLookupFreeText has a value then AssetBarCode and AssetId must both be empty, because it implies that the user did not find an asset id match in a lookup when a work order was created
    CONSTRAINT AssetLookupFreeText CHECK ((AssetLookupFreeText IS NULL) || (AssetBarcode IS NULL AND ServerAssetId IS NULL))
)
";

            /// <summary>
            /// Id here is the target of the cascading foreign keys in the three tables created
            /// above. IsLoggedIn defaults to 0 when a row is inserted without it.
            /// </summary>
            public const string SqlCreateTableUserProfileConnections =
            @"
CREATE TABLE UserProfileConnections 
(
    Id                     INTEGER PRIMARY KEY,
    UserProfileId          INTEGER NOT NULL,                      
    Name                    TEXT,
    ServerConnectionName            TEXT,
    ServerVersion                   TEXT,
    ServerUrl                       TEXT,
    ConnectionUrl                   TEXT,
    AuthAccessToken                 TEXT,
    AuthRefreshToken                TEXT,
    AuthExpires                     TEXT,
    AuthExpiresIn                   INTEGER,
    AuthIssued                      TEXT,
    AuthTokenType                   TEXT,
    SyncProfileUrl                  TEXT,
    DiagnosticsIdentityKey          TEXT,
    HostApplicationName             TEXT,
    LastLogon                       BIGINT,
    StaffMemberId                   BIGINT,
    StaffMemberCode                 TEXT,
    StaffMemberDescription          TEXT,
    IsLoggedIn                      BOOLEAN DEFAULT (0 ),                   
    UserName                        TEXT,
    WorkOrderTypeOfWorkId           BIGINT,
    WorkOrderTypeOfWorkCode         TEXT,
    WorkOrderTypeOfWorkDescription  TEXT,

    FOREIGN KEY (UserProfileId ) REFERENCES UserProfiles (Id) ON DELETE CASCADE
)
";
        }

    }
}
