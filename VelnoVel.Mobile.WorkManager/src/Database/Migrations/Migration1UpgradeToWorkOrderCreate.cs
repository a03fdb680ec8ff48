/*
 * First schema migration: it renames three id columns of WorkOrders to Server-prefixed names and
 * adds eight asset and work columns to WorkOrderOfflineState. Both changes are handed to
 * MigrationUtils together with the full CREATE TABLE statement of the target table. The SQL in
 * SqlConstants therefore describes each table's shape after this migration rather than before it.
 */
namespace VelnoVel.Mobile.WorkManager.Database.Migrations
{
    using VelnoVel.Mobile.Plugins.Storage;
    using System.Collections.Generic;

    public class Migration1UpgradeToWorkOrderCreate : IDataMigrator
    {
        /// <summary>
        /// The only entry point; callers reach it through IndexedDataMigrator with id 1.
        /// </summary>
        public void RunMigration(IDbConnection cnn)
        {
            UpgradeToWorkOrderCreate(cnn);
        }

        /// <summary>
        /// The two calls work on different tables, and the offline table's foreign key refers only
        /// to WorkOrders.Id, which is not among the renamed columns.
        /// </summary>
        private void UpgradeToWorkOrderCreate(IDbConnection cnn)
        {
            // The keys are the current column names and the values the new ones. Each value
            // already appears in SqlCreateTableWorkOrders, so the mapping and the statement must
            // be changed together.
            MigrationUtils.RenameColumnsInTable(cnn, SqlConstants.SqlCreateTableWorkOrders, "WorkOrders",
                new Dictionary<string, string>
                {
                    { "WorkOrderStatusId", "ServerWorkOrderStatusId" },
                    { "AssetId", "ServerAssetId" },
                    { "SiteId", "ServerSiteId" }
                });

            // Every listed name is also declared in SqlCreateTableWorkOrderOfflineState, and the
            // list and that statement have to stay in step.
            MigrationUtils.AddColumnsInTable(cnn, SqlConstants.SqlCreateTableWorkOrderOfflineState, "WorkOrderOfflineState",
                new List<string>
                {
                    "ServerAssetId",
                    "AssetCode",
                    "AssetDescription",
                    "AssetSerialNumber",
                    "AssetBarcode",
                    "AssetLookupFreeText",
                    "WorkRequired",
                    "IsMine"
                });
        }

        /// <summary>
        /// Schema text is private to this migration, so later migrations that reshape the same
        /// tables cannot change what this step produces.
        /// </summary>
        private static class SqlConstants
        {
            /// <summary>
            /// Target shape of WorkOrders. Rows belong to a user profile connection and, with
            /// SQLite foreign key enforcement on, are deleted with it through ON DELETE CASCADE.
            /// Server-side ids are BIGINT, while the local Id is the INTEGER primary key, which in
            /// SQLite is the row id.
            /// </summary>
            internal const string SqlCreateTableWorkOrders = @"
                CREATE TABLE WorkOrders (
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
                    
                    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE
                );
";

            /// <summary>
            /// Target shape of WorkOrderOfflineState. It is keyed by WorkOrderId, so each work
            /// order has at most one such row, and that row is removed with its work order under
            /// the same cascade rule. It repeats several WorkOrders fields, such as MobileStatus,
            /// WorkStartedOn and the asset columns added here, alongside a Signature BLOB.
            /// </summary>
            internal const string SqlCreateTableWorkOrderOfflineState = @"

 CREATE TABLE WorkOrderOfflineState (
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

                    FOREIGN KEY (WorkOrderId) REFERENCES WorkOrders (Id) ON DELETE CASCADE,
                    -- if AssetLookupFreeText has a value then AssetBarCode and AssetId must both be empty, because it implies that the user did not find an asset id match in a lookup when a work order was created
                    CONSTRAINT AssetLookupFreeText CHECK ((AssetLookupFreeText IS NULL) || (AssetBarcode IS NULL AND ServerAssetId IS NULL))
                );
";
        }
    }
}
