/*
 * Upgrades the local SQLite schema for failure analysis in one pass driven by RunMigration. It
 * creates the component, failure type, failure, root cause and repair type tables and their lookup
 * counterparts, and copies staff rows into LookupStaffMembers. It then fills new staff reference
 * columns on work orders and labour rows from their server staff ids, matching or inserting local
 * StaffMembers rows. WorkOrders, WorkOrderOfflineState, Settings, WorkTaskLabour and
 * WorkTaskLabourOfflineState are reshaped through MigrationUtils using the definitions held in
 * SqlConstants. The steps share only the connection and must run in the order RunMigration gives,
 * because each conversion reads columns that a later call is given to remove.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendezoXam.Sqlite.Extensions;
using VelnoVel.Mobile.Plugins.Storage;

namespace VelnoVel.Mobile.WorkManager.Database.Migrations
{
    /// <summary>
    /// Runs as an IDataMigrator; all work happens in RunMigration, and the nested types exist only
    /// to carry rows and DDL for it.
    /// </summary>
    public class Migration2UpgradeToFailureAnalysis : IDataMigrator
    {
        /// <summary>
        /// Row shape for the pre-migration staff fields of WorkOrders; property names match the
        /// columns selected in ConvertReferencesToStaff.
        /// </summary>
        private class OldWorkOrderStaffMember
        {
            public int Id { get; set; }
            public long ServerStaffId { get; set; }
            public string StaffCode { get; set; }
            public int UserProfileConnectionId { get; set; }
        }
        /// <summary>
        /// Mirrors a StaffMembers row and is used both for rows read at the start of the conversion
        /// and for rows inserted during it, so one in-memory list answers every later match.
        /// </summary>
        private class ReferenceStaffMember
        {
            public string Code { get; set; }
            public string FirstName { get; set; }
            public int Id { get; set; }
            public string LastName { get; set; }
            public long ServerId { get; set; }
            public int UserProfileConnectionId { get; set; }
        }
        /// <summary>
        /// Row shape for WorkTaskLabour rows that still carry a server staff id and names but no
        /// local StaffMemberId.
        /// </summary>
        private class OldUnreferencedLabourStaffMember
        {
            public int Id { get; set; }
            public long ServerStaffMemberId { get; set; }
            public string StaffMemberFirstName { get; set; }
            public string StaffMemberLastName { get; set; }
            public int UserProfileConnectionId { get; set; }
        }
        /// <summary>
        /// DDL for the schema after this migration; several strings are handed to MigrationUtils as
        /// the definition of an existing table rather than executed directly.
        /// </summary>
        private static class SqlConstants
        {
            /// <summary>
            /// A row is keyed locally by Id and identified from the server by ServerId within one
            /// user profile connection. The unique pair uses ON CONFLICT ROLLBACK, so a second row
            /// with the same connection and ServerId aborts the whole transaction, not just the
            /// statement, and deleting the connection cascades to its rows.
            /// </summary>
            internal const string SqlCreateTableComponents = @"
CREATE TABLE Components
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
            /// Same shape and rules as Components.
            /// </summary>
            internal const string SqlCreateTableFailureTypes = @"
CREATE TABLE FailureTypes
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
            /// Same shape and rules as Components; WorkOrders and WorkOrderOfflineState point at it
            /// through FailureId.
            /// </summary>
            internal const string SqlCreateTableFailures = @"
CREATE TABLE Failures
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
            internal const string SqlCreateTableRootCauses = @"
CREATE TABLE RootCauses
(
    Id                          INTEGER PRIMARY KEY, 
    UserProfileConnectionId     INTEGER NOT NULL,
    ServerId                    BIGINT  NOT NULL,
    Code                        TEXT,
    Description                 TEXT,

    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,                   
    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE
)
";
            internal const string SqlCreateTableRepairTypes = @"
CREATE TABLE RepairTypes
(
    Id                          INTEGER PRIMARY KEY, 
    UserProfileConnectionId     INTEGER NOT NULL,
    ServerId                    BIGINT  NOT NULL,
    Code                        TEXT,
    Description                 TEXT,

    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,                   
    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE
)
";
            /// <summary>
            /// Lookup tables repeat the shape of their counterparts, but no foreign key declared in
            /// this file references their Id.
            /// </summary>
            internal const string SqlCreateTableLookupFailureTypes = @"
CREATE TABLE LookupFailureTypes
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
            /// Unlike the other lookup tables, carries FailureTypeServerId, a server id with no
            /// foreign key, so a failure is tied to its type by server identity rather than by a
            /// local row id.
            /// </summary>
            internal const string SqlCreateTableLookupFailures = @"
CREATE TABLE LookupFailures
(
    Id                          INTEGER PRIMARY KEY, 
    UserProfileConnectionId     INTEGER NOT NULL,
    ServerId                    BIGINT NOT NULL,
    FailureTypeServerId         BIGINT,
    Code                        TEXT,
    Description                 TEXT,

    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,                   
    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE
)
";
            internal const string SqlCreateTableLookupRootCauses = @"
CREATE TABLE LookupRootCauses
(
    Id                          INTEGER PRIMARY KEY, 
    UserProfileConnectionId     INTEGER NOT NULL,
    ServerId                    BIGINT  NOT NULL,
    Code                        TEXT,
    Description                 TEXT,

    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,                   
    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE
)
";
            internal const string SqlCreateTableLookupRepairTypes = @"
CREATE TABLE LookupRepairTypes
(
    Id                          INTEGER PRIMARY KEY, 
    UserProfileConnectionId     INTEGER NOT NULL,
    ServerId                    BIGINT  NOT NULL,
    Code                        TEXT,
    Description                 TEXT,

    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,                   
    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE
)
";
            internal const string SqlCreateTableLookupStaffMembers = @"
CREATE TABLE LookupStaffMembers
(
    UserProfileConnectionId     INTEGER NOT NULL,
    ServerId                    BIGINT  NOT NULL,
    Code                        TEXT,
    FirstName                   TEXT,                    
    LastName                    TEXT,                    
    MyTeam                      BOOLEAN,                    
                    
    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE
    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK
)
";
            /// <summary>
            /// Path is unique per connection, again with ROLLBACK on conflict; ReCreateTable
            /// receives this definition with no column list.
            /// </summary>
            internal const string SqlCreateTableSettings = @"
CREATE TABLE Settings 
(
    Id                          INTEGER PRIMARY KEY,
    UserProfileConnectionId     INTEGER NOT NULL,
    Path                        TEXT,
    Type                        TEXT,
    Value                       TEXT,

    UNIQUE (UserProfileConnectionId, Path) ON CONFLICT ROLLBACK,
    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE
)
"
;
            /// <summary>
            /// No unique constraint on (UserProfileConnectionId, ServerId) here, so the fallback
            /// inserts in ConvertReferencesToStaff cannot fail on a duplicate pair, and matching
            /// relies on FirstOrDefault taking the first of several rows. The definition omits
            /// SectionId, SectionCode, SectionDescription and MyTeam, the columns
            /// ConvertStaffToLookupStaff names for removal.
            /// </summary>
            internal const string SqlCreateTableStaffMembers = @"
CREATE TABLE StaffMembers
(
    Id                          INTEGER PRIMARY KEY, 
    UserProfileConnectionId     INTEGER NOT NULL,
    ServerId                    BIGINT  NOT NULL,
    Code                        TEXT,
    FirstName                   TEXT,                    
    LastName                    TEXT,                    
                    
    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE
)
";

            /// <summary>
            /// Definition passed to both the add and the remove calls on WorkOrders in
            /// RunMigration. It still lists the old staff columns, which ConvertReferencesToStaff
            /// reads between those two calls, alongside the new StaffId and failure-analysis
            /// reference columns.
            /// </summary>
            internal const string SqlCreateTableWorkOrdersTake1 = @"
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
    ServerStaffId               BIGINT,
    StaffCode                   TEXT,
    StaffDescription            TEXT,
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
                    
    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE,
    FOREIGN KEY (FailedComponentId) REFERENCES Components (Id),
    FOREIGN KEY (StaffId) REFERENCES StaffMembers (Id),
    FOREIGN KEY (FailureTypeId) REFERENCES FailureTypes (Id),
    FOREIGN KEY (FailureId) REFERENCES Failures (Id),
    FOREIGN KEY (RepairTypeId) REFERENCES RepairTypes (Id),
    FOREIGN KEY (RootCauseId) REFERENCES RootCauses (Id)
)
";
            internal const string SqlCreateTableWorkOrdersTake2 = @"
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
            /// Offline edits are keyed one-to-one by WorkOrderId and vanish with their work order
            /// through the cascade; the five failure-analysis columns mirror those on WorkOrders.
            /// </summary>
            internal const string SqlCreateTableWorkOrderOfflineState = @"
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
            /// Labour rows go when their work order, parent task or user profile connection is
            /// deleted. StaffMemberId has no cascade, so while foreign keys are enforced a
            /// StaffMembers row cannot be deleted as long as a labour row references it.
            /// </summary>
            internal const string SqlCreateTableWorkTaskLabour = @"
CREATE TABLE WorkTaskLabour
(
    Id                              INTEGER PRIMARY KEY,
    UserProfileConnectionId         INTEGER NOT NULL,
    ServerId                        BIGINT,
    Version                         INTEGER NOT NULL,
    WorkOrderId                     INTEGER NOT NULL,
    ParentId                        INTEGER,
    StaffMemberId                   INTEGER,
    EstimatedDurationInMinutes      INT NOT NULL,
    PerformedOn                     BIGINT,
    NormalTime                      INTEGER NOT NULL,
    Overtime1                       INTEGER NOT NULL,
    Overtime2                       INTEGER NOT NULL,
    Overtime3                       INTEGER NOT NULL,

    FOREIGN KEY (ParentId) REFERENCES WorkTasks (Id) ON DELETE CASCADE,
    FOREIGN KEY (StaffMemberId) REFERENCES StaffMembers (Id),
    FOREIGN KEY (WorkOrderId) REFERENCES WorkOrders (Id) ON DELETE CASCADE,
    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE
)
";
            /// <summary>
            /// One offline override per labour row, deleted with it; its StaffMemberId is one of
            /// the three references the cleanup in ConvertReferencesToStaff checks before deleting
            /// staff.
            /// </summary>
            internal const string SqlCreateTableWorkTaskLabourOfflineState = @"
            CREATE TABLE WorkTaskLabourOfflineState
(
    WorkTaskLabourId INT NOT NULL PRIMARY KEY,
    StaffMemberId INTEGER,
    EstimatedDurationInMinutes INTEGER NOT NULL,
    PerformedOn BIGINT,
    NormalTime INTEGER,
    Overtime1 INTEGER,
    Overtime2 INTEGER,
    Overtime3 INTEGER,

    FOREIGN KEY (WorkTaskLabourId) REFERENCES WorkTaskLabour(Id)  ON DELETE CASCADE,                  
    FOREIGN KEY(StaffMemberId) REFERENCES StaffMembers(Id)
)";
        }

        /// <summary>
        /// Each step depends on the columns left by the one before, so the calls below must keep
        /// their order.
        /// </summary>
        public void RunMigration(IDbConnection cnn)
        {
            // Creates the reference tables first, so they exist before WorkOrders and
            // WorkOrderOfflineState gain columns pointing at them.
            CreateFailureAnalysisTables(cnn);

            // Runs before any staff conversion, so LookupStaffMembers receives every staff row as
            // it stood, including rows the cleanup in ConvertReferencesToStaff later deletes and
            // without the fallback rows it inserts.
            ConvertStaffToLookupStaff(cnn);
            // StaffId must be added before ConvertReferencesToStaff, which writes it; the old
            // staff columns stay because the conversion still reads them.
            MigrationUtils.AddColumnsInTable(cnn, SqlConstants.SqlCreateTableWorkOrdersTake1, "WorkOrders",
                new List<string>()
                {
                    "FailedComponentId",
                    "FailureTypeId",
                    "FailureId",
                    "RepairTypeId",
                    "RootCauseId",
                    "StaffId"
                }, null, false);

            // Must sit between the add and remove calls on WorkOrders: it reads ServerStaffId and
            // StaffCode, and WorkTaskLabour's server staff id and names, all of which are listed
            // for removal afterwards.
            ConvertReferencesToStaff(cnn);
            // Only once ServerStaffId has been resolved into StaffId are the old staff columns
            // listed for removal.
            MigrationUtils.RemoveColumnsInTable(cnn, SqlConstants.SqlCreateTableWorkOrdersTake1, "WorkOrders",
                new List<string>()
                {
                    "ServerStaffId",
                    "StaffCode",
                    "StaffDescription"
                }, false);

            // Gives offline work order state the same five failure-analysis columns as WorkOrders;
            // StaffId is not among them, as this table keeps no staff reference.
            MigrationUtils.AddColumnsInTable(cnn, SqlConstants.SqlCreateTableWorkOrderOfflineState, "WorkOrderOfflineState",
                new List<string>()
                {
                    "FailedComponentId",
                    "FailureTypeId",
                    "FailureId",
                    "RepairTypeId",
                    "RootCauseId",
                }, null, false);

            // Settings is passed with a null column list, unlike the calls that name columns.
            MigrationUtils.ReCreateTable(cnn, SqlConstants.SqlCreateTableSettings, "Settings", null, false);

            // Runs after ConvertReferencesToStaff, since these are the columns it resolved into
            // StaffMemberId.
            MigrationUtils.RemoveColumnsInTable(cnn, SqlConstants.SqlCreateTableWorkTaskLabour, "WorkTaskLabour",
                new List<string>()
                {
                    "ServerStaffMemberId",
                    "StaffMemberFirstName",
                    "StaffMemberLastName"
                }, false);

            // Rebuilt from a definition that references staff only by local StaffMembers id.
            MigrationUtils.ReCreateTable(cnn, SqlConstants.SqlCreateTableWorkTaskLabourOfflineState, "WorkTaskLabourOfflineState", null, false);

            // Enable Foreign Keys in SQLite
            cnn.Execute("PRAGMA foreign_keys=ON", false);
        }

        /// <summary>
        /// Turns server staff ids on labour rows and work orders into local StaffMembers ids, then
        /// deletes staff rows nothing references. Matching is by ServerId and
        /// UserProfileConnectionId against an in-memory list loaded once; when nothing matches, a
        /// minimal StaffMembers row is inserted from whatever the referencing row carries and
        /// appended to the list, so later rows for the same staff member reuse it.
        /// </summary>
        void ConvertReferencesToStaff(IDbConnection cnn)
        {
            // Only labour rows with a server staff id but no local link are converted; rows
            // already linked are untouched, and rows with neither stay unlinked.
            var unreferencedLabourStaffMembers = cnn.Query<OldUnreferencedLabourStaffMember>(@"
SELECT Id, UserProfileConnectionId, StaffMemberFirstName, StaffMemberLastName, ServerStaffMemberId 
FROM WorkTaskLabour 
WHERE StaffMemberId IS NULL AND ServerStaffMemberId IS NOT NULL");

            // Loaded once and then kept current by hand: every inserted row is appended, so list
            // and table agree for the rest of the method without re-querying.
            var staffMembers = cnn.Query<ReferenceStaffMember>("SELECT Id, UserProfileConnectionId, ServerId, Code, FirstName, LastName FROM StaffMembers");

            foreach (var unreferencedStaffMember in unreferencedLabourStaffMembers)
            {
                // Both the server id and the connection must match, because one ServerId can
                // appear under different connections. Example: labour row 7 on connection 1 with
                // ServerStaffMemberId 42 matches only a staff row with ServerId 42 on connection
                // 1; one with ServerId 42 on connection 2 is ignored.
                var maybeStaffMember = staffMembers.FirstOrDefault(x => x.ServerId == unreferencedStaffMember.ServerStaffMemberId && x.UserProfileConnectionId == unreferencedStaffMember.UserProfileConnectionId);

                int staffMemberLocalId;

                if (maybeStaffMember == null)
                {
                    // The fallback row gets only the names the labour row carried; Code stays
                    // null, which the work order loop below may later fill.
                    var emergencyStaffMember = new ReferenceStaffMember
                    {
                        UserProfileConnectionId = unreferencedStaffMember.UserProfileConnectionId,
                        ServerId = unreferencedStaffMember.ServerStaffMemberId,
                        FirstName = unreferencedStaffMember.StaffMemberFirstName,
                        LastName = unreferencedStaffMember.StaffMemberLastName
                    };

                    cnn.Execute(@"
INSERT INTO StaffMembers (UserProfileConnectionId, ServerId, FirstName, LastName) VALUES (?, ?, ?, ?)",
                        emergencyStaffMember.UserProfileConnectionId,
                        emergencyStaffMember.ServerId,
                        emergencyStaffMember.FirstName,
                        emergencyStaffMember.LastName);

                    // The key read back is stored on the in-memory copy as well as used for the
                    // update. Example: if it is 15, labour row 7 gets StaffMemberId 15, and a
                    // later labour row on connection 1 with server id 42 finds this entry and
                    // reuses 15 instead of inserting again.
                    emergencyStaffMember.Id = staffMemberLocalId = cnn.GetAutoIncrementPrimaryKey("StaffMembers");

                    staffMembers.Add(emergencyStaffMember);
                }
                else
                {
                    staffMemberLocalId = maybeStaffMember.Id;
                }

                // Runs for matched and inserted staff alike, so every selected labour row ends
                // with a StaffMemberId.
                cnn.Execute("UPDATE WorkTaskLabour SET StaffMemberId = ? WHERE Id = ?", staffMemberLocalId, unreferencedStaffMember.Id);
            }

            // Unlike the labour query, this does not filter on StaffId, so every work order with a
            // server staff id is relinked.
            var workOrderStaffMembers = cnn.Query<OldWorkOrderStaffMember>("SELECT Id, UserProfileConnectionId, ServerStaffId, StaffCode FROM WorkOrders WHERE ServerStaffId IS NOT NULL");

            foreach (var workOrderStaffMember in workOrderStaffMembers)
            {
                // Searches the same list, so staff rows inserted for labour above are found here
                // too.
                var maybeStaffMember = staffMembers.FirstOrDefault(x => x.ServerId == workOrderStaffMember.ServerStaffId && x.UserProfileConnectionId == workOrderStaffMember.UserProfileConnectionId);

                int staffMemberLocalId;

                if (maybeStaffMember == null)
                {
                    // A work order only knows the staff code, so this fallback row has a code but
                    // no names.
                    var emergencyStaffMember = new ReferenceStaffMember
                    {
                        UserProfileConnectionId = workOrderStaffMember.UserProfileConnectionId, 
                        ServerId = workOrderStaffMember.ServerStaffId, 
                        Code = workOrderStaffMember.StaffCode
                    };

                    cnn.Execute(@"
INSERT INTO StaffMembers (UserProfileConnectionId, ServerId, Code) VALUES (?, ?, ?)",
                        emergencyStaffMember.UserProfileConnectionId,
                        emergencyStaffMember.ServerId,
                        emergencyStaffMember.Code);

                    emergencyStaffMember.Id = staffMemberLocalId = cnn.GetAutoIncrementPrimaryKey("StaffMembers");

                    staffMembers.Add(emergencyStaffMember);
                }
                else
                {
                    staffMemberLocalId = maybeStaffMember.Id;
                    // Fills a blank code from the work order without replacing a non-blank one.
                    // The check reads the in-memory entry, which this update does not change, so
                    // when several work orders point at a staff member with a blank code, the last
                    // one processed decides the stored code.
                    if(string.IsNullOrWhiteSpace(maybeStaffMember.Code))
                        cnn.Execute("UPDATE StaffMembers SET Code = ? WHERE Id = ?", workOrderStaffMember.StaffCode, staffMemberLocalId);
                }

                cnn.Execute("UPDATE WorkOrders SET StaffId = ? WHERE Id = ?", staffMemberLocalId, workOrderStaffMember.Id);
            }

            // Removes staff rows that no work order, labour row or offline labour row references
            // after relinking, including loaded rows that were never matched. The IS NOT NULL
            // filters matter: NOT IN against a list holding a NULL yields NULL rather than true,
            // so without them one unlinked row would stop every deletion.
            cnn.Execute(@"
DELETE FROM StaffMembers 
WHERE 
  Id NOT IN (SELECT StaffId FROM WorkOrders WHERE StaffId IS NOT NULL) AND
  Id NOT IN (SELECT StaffMemberId FROM WorkTaskLabour WHERE StaffMemberId IS NOT NULL) AND 
  Id NOT IN (SELECT StaffMemberId FROM WorkTaskLabourOfflineState WHERE StaffMemberId IS NOT NULL) 
");

        }

        public Migration2UpgradeToFailureAnalysis()
        {
        }

        /// <summary>
        /// Copies the current staff rows into the new LookupStaffMembers table, then narrows
        /// StaffMembers. The copy must come first because it reads MyTeam, a column named for
        /// removal in the next call. If StaffMembers holds two rows with the same connection and
        /// ServerId, the copy hits the unique pair and its ROLLBACK resolution ends the
        /// transaction.
        /// </summary>
        void ConvertStaffToLookupStaff(IDbConnection cnn)
        {
            cnn.Execute(@"
CREATE TABLE LookupStaffMembers
(
    UserProfileConnectionId     INTEGER NOT NULL,
    ServerId                    BIGINT  NOT NULL,
    Code                        TEXT,
    FirstName                   TEXT,                    
    LastName                    TEXT,                    
    MyTeam                      BOOLEAN,                    
                    
    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE
    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK
)
", false);
            cnn.Execute(@"
INSERT INTO LookupStaffMembers (UserProfileConnectionId, ServerId, Code, FirstName, LastName, MyTeam) SELECT UserProfileConnectionId, ServerId, Code, FirstName, LastName, MyTeam FROM StaffMembers");

            MigrationUtils.RemoveColumnsInTable(cnn, SqlConstants.SqlCreateTableStaffMembers, "StaffMembers",
                new List<string>()
                {
                    "SectionId",
                    "SectionCode",
                    "SectionDescription",
                    "MyTeam"
                }, true);
        }

        /// <summary>
        /// Creates the nine new tables in turn; the statements have no IF NOT EXISTS, so SQLite
        /// reports an error if any of these tables is already present.
        /// </summary>
        void CreateFailureAnalysisTables(IDbConnection cnn)
        {
            cnn.Execute(SqlConstants.SqlCreateTableComponents, false);

            cnn.Execute(SqlConstants.SqlCreateTableFailureTypes, false);

            cnn.Execute(SqlConstants.SqlCreateTableFailures, false);

            cnn.Execute(SqlConstants.SqlCreateTableRootCauses, false);

            cnn.Execute(SqlConstants.SqlCreateTableRepairTypes, false);

            cnn.Execute(SqlConstants.SqlCreateTableLookupFailureTypes, false);

            cnn.Execute(SqlConstants.SqlCreateTableLookupFailures, false);

            cnn.Execute(SqlConstants.SqlCreateTableLookupRootCauses, false);

            cnn.Execute(SqlConstants.SqlCreateTableLookupRepairTypes, false);
        }
    }
}
