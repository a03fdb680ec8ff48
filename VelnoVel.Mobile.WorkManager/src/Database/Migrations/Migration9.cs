/*
 * Rebuilds the WorkOrderOfflineState table through MigrationUtils.ReCreateTable using the schema
 * below. The table holds offline values for a work order: start and completion times, mobile
 * status, signature, asset details, work text, ownership flag, failure coding and type of work.
 * The whole migration is this single call, so the SQL constant fully defines the resulting table
 * shape.
 */
using VelnoVel.Mobile.Plugins.Storage;

namespace VelnoVel.Mobile.WorkManager.Database.Migrations
{
    public class Migration9 : IDataMigrator
    {
        private static class SqlConstants
        {
            /// <summary>
            /// WorkOrderId is both the primary key and a foreign key, so a work order has at most
            /// one offline-state row and deleting the work order cascades to it. The lookup
            /// references to components, failures, repair types, root causes and types of work have
            /// no cascade.
            /// </summary>
            public const string SqlCreateTableWorkOrderOfflineState = @"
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
    FOREIGN KEY (TypeOfWorkId) REFERENCES TypesOfWork (Id)
)
";
        }

        public void RunMigration(IDbConnection cnn)
        {
            MigrationUtils.ReCreateTable(cnn, SqlConstants.SqlCreateTableWorkOrderOfflineState, "WorkOrderOfflineState", null, true);
        }
    }
}
