/*
 * Adds the SiteGeoLocation and ImportanceWeight columns to WorkOrders. It hands
 * MigrationUtils.AddColumnsInTable the full WorkOrders definition for this step together with the
 * two new column names. That definition is the type of work migration's WorkOrders text with these
 * two columns appended after TypeOfWorkId, so it builds on a schema where TypeOfWorkId already
 * exists. No tables are created and no rows are copied or written here.
 */
using VelnoVel.Mobile.Plugins.Storage;
using System.Collections.Generic;

namespace VelnoVel.Mobile.WorkManager.Database.Migrations
{
    /// <summary>
    /// Has no fields; all of its work is done in RunMigration.
    /// </summary>
    public class Migration7UpgradeToWorkOrderSiteGpsLocation : IDataMigrator
    {
        public void RunMigration(IDbConnection cnn)
        {
            // Both names are the last two columns of SqlCreateTableWorkOrders below. Every column
            // before them matches the previous step's WorkOrders definition.
            MigrationUtils.AddColumnsInTable(cnn, SqlConstants.SqlCreateTableWorkOrders, "WorkOrders", new List<string> { "SiteGeoLocation", "ImportanceWeight" }, null, false);
        }


        /// <summary>
        /// Keeps this migration's own copy of the WorkOrders schema, so definitions written for
        /// other steps do not change what is passed here.
        /// </summary>
        private static class SqlConstants
        {
            /// <summary>
            /// SiteGeoLocation is TEXT, like GeoLocation and AssetGeoLocation, and ImportanceWeight
            /// is INTEGER. Neither has NOT NULL or a DEFAULT.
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
    SiteGeoLocation             TEXT,
    ImportanceWeight            INTEGER,
                    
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
