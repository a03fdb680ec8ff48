/*
 * Upgrades the local database so work task spares point at local warehouse, supplier and unit rows
 * instead of carrying server ids, codes and descriptions inline. RunMigration builds three lookup
 * tables from the spare data already stored and rewrites each spare's ids to the local lookup ids.
 * It then rebuilds WorkTaskSpares in the new layout, copying rows from WorkTaskSpares_old. Last,
 * it adds an offline state table per spare and a TaskSpareId column on the work order change log,
 * all on the one connection passed in.
 */
using System.Collections.Generic;

using VelnoVel.Mobile.Plugins.Storage;

namespace VelnoVel.Mobile.WorkManager.Database.Migrations
{
    public class Migration3UpgradeToWorkTaskSpares : IDataMigrator
    {
        public void RunMigration(IDbConnection cnn)
        {
            // The lookup tables must exist before the hydrate inserts, and WorkTaskSpares must
            // still have its old shape here, because the new layout drops the code and description
            // columns the hydrate selects.
            cnn.Execute(SqlConstants.SqlCreateTableWarehouses);
            cnn.Execute(SqlConstants.SqlCreateTableSuppliers);
            cnn.Execute(SqlConstants.SqlCreateTableUnits);
            // Hydrating before remapping matters: the remap looks up each spare's server id in
            // these tables, so with an empty table every non-null id would be set to NULL.
            cnn.Execute(SqlConstants.SqlHydrateWarehouses);
            cnn.Execute(SqlConstants.SqlHydrateSuppliers);
            cnn.Execute(SqlConstants.SqlHydrateUnits);
            // Example: a spare on connection 1 with WarehouseId 500 gives a Warehouses row with
            // ServerId 500 and, say, Id 1; the remap overwrites the spare's WarehouseId with 1,
            // the value the convert step then copies into the new foreign key column.
            cnn.Execute(SqlConstants.SqlRemapWorkTaskSparesWarehouses);
            cnn.Execute(SqlConstants.SqlRemapWorkTaskSparesSuppliers);
            cnn.Execute(SqlConstants.SqlRemapWorkTaskSparesUnits);

            // The convert SQL reads from WorkTaskSpares_old, the name passed here, so the remapped
            // ids travel into the rebuilt table unchanged.
            MigrationUtils.AddColumnsInTableWithCustomSqL(cnn, SqlConstants.SqlCreateTableWorkTaskSpares, "WorkTaskSpares",
                                                          "WorkTaskSpares_old", SqlConstants.SqlConvertWorkTaskSpares, true);

            // Runs only after the rebuild, because its foreign key references the new
            // WorkTaskSpares table.
            cnn.Execute(SqlConstants.SqlCreateTableWorkTaskSparesOfflineState);

            // The create SQL passed here gives TaskSpareId a foreign key to WorkTaskSpares, so
            // this step also has to follow the rebuild.
            MigrationUtils.AddColumnsInTable(cnn, SqlConstants.SqlCreateTableWorkOrderChangeLog, "WorkOrderChangeLog", new List<string>
            {
                "TaskSpareId"
            }, null, false);
        }

        private static class SqlConstants
        {
            /// <summary>
            /// Id is an INTEGER PRIMARY KEY, so the database assigns it when the hydrate insert
            /// leaves it out; the NOT NULL ServerId is met by the hydrate's IS NOT NULL filter.
            /// </summary>
            internal const string SqlCreateTableWarehouses = @"
CREATE TABLE Warehouses
(
    Id                          INTEGER PRIMARY KEY, 
    UserProfileConnectionId     INTEGER NOT NULL,
    ServerId                    BIGINT  NOT NULL,
    Code                        TEXT,
    Description                 TEXT,                    
                    
    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE
)
";

            internal const string SqlCreateTableSuppliers = @"
CREATE TABLE Suppliers
(
    Id                          INTEGER PRIMARY KEY, 
    UserProfileConnectionId     INTEGER NOT NULL,
    ServerId                    BIGINT  NOT NULL,
    Code                        TEXT,
    Description                 TEXT,                    
                    
    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE
)
";

            internal const string SqlCreateTableUnits = @"
CREATE TABLE Units
(
    Id                          INTEGER PRIMARY KEY, 
    UserProfileConnectionId     INTEGER NOT NULL,
    ServerId                    BIGINT  NOT NULL,
    Code                        TEXT,
    Description                 TEXT,                    
                    
    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE
)
";

            /// <summary>
            /// DISTINCT covers all four selected columns, so spares that share connection, server
            /// id, code and description give one row, while the same server id under two
            /// connections gives two.
            /// </summary>
            internal const string SqlHydrateWarehouses = @"
INSERT INTO Warehouses (UserProfileConnectionId, ServerId, Code, Description)
       SELECT DISTINCT UserProfileConnectionId, WarehouseId, WarehouseCode, WarehouseDescription
                 FROM WorkTaskSpares
                WHERE WarehouseId IS NOT NULL
";

            internal const string SqlHydrateSuppliers = @"
INSERT INTO Suppliers (UserProfileConnectionId, ServerId, Code, Description)
       SELECT DISTINCT UserProfileConnectionId, SupplierId, SupplierCode, SupplierDescription
                 FROM WorkTaskSpares
                WHERE SupplierId IS NOT NULL
";

            internal const string SqlHydrateUnits = @"
INSERT INTO Units (UserProfileConnectionId, ServerId, Code, Description)
       SELECT DISTINCT UserProfileConnectionId, UnitId, UnitCode, UnitDescription
                 FROM WorkTaskSpares
                WHERE UnitId IS NOT NULL
";

            /// <summary>
            /// The match is on ServerId and UserProfileConnectionId, so when the same server id
            /// exists under two connections, each spare gets a local Id of its own connection. A NULL
            /// result is possible only where the hydrate step skipped nothing, so NOT NULL ids
            /// always find a row.
            /// </summary>
            internal const string SqlRemapWorkTaskSparesWarehouses = @"
UPDATE WorkTaskSpares
   SET WarehouseId = (SELECT Id
                        FROM Warehouses
                       WHERE Warehouses.ServerId = WorkTaskSpares.WarehouseId
                         AND Warehouses.UserProfileConnectionId = WorkTaskSpares.UserProfileConnectionId)
 WHERE WarehouseId IS NOT NULL
";

            /// <summary>
            /// Spares whose SupplierId is NULL are left alone by the WHERE clause and stay NULL.
            /// </summary>
            internal const string SqlRemapWorkTaskSparesSuppliers = @"
UPDATE WorkTaskSpares
   SET SupplierId = (SELECT Id
                       FROM Suppliers
                      WHERE Suppliers.ServerId = WorkTaskSpares.SupplierId
                        AND Suppliers.UserProfileConnectionId = WorkTaskSpares.UserProfileConnectionId)
 WHERE SupplierId IS NOT NULL
";

            internal const string SqlRemapWorkTaskSparesUnits = @"
UPDATE WorkTaskSpares
   SET UnitId = (SELECT Id
                   FROM Units
                  WHERE Units.ServerId = WorkTaskSpares.UnitId
                    AND Units.UserProfileConnectionId = WorkTaskSpares.UserProfileConnectionId)
 WHERE UnitId IS NOT NULL
";

            /// <summary>
            /// With ON CONFLICT ROLLBACK, a duplicate (ParentId, ServerId) pair undoes the whole
            /// transaction, not only the statement; rows with a NULL ServerId never clash, since
            /// NULLs count as distinct under UNIQUE.
            /// </summary>
            internal const string SqlCreateTableWorkTaskSpares = @"
CREATE TABLE WorkTaskSpares
(
    Id                          INTEGER PRIMARY KEY,
    UserProfileConnectionId     INTEGER NOT NULL,
    ServerId                    BIGINT,
    Version                     INTEGER NOT NULL,
    ParentId                    INTEGER,
    ItemCode                    TEXT,
    ItemDescription             TEXT,
    ItemType                    INT NOT NULL,                    
    SupplierId                  INTEGER,                    
    QuantityRequired            DOUBLE,
    QuantityUsed                DOUBLE,
    QuantityApproved            DOUBLE,
    UnitPrice                   DOUBLE,
    WorkOrderId                 INTEGER,
    UnitId                      INTEGER,                    
    WarehouseId                 INTEGER,                    
    WarehouseItemServerId       BIGINT,                      
    SourceCurrencyServerId      BIGINT,                    
    SourceCurrencyCode          TEXT,                    
                   
    FOREIGN KEY (ParentId) REFERENCES WorkTasks (Id)  ON DELETE CASCADE,
    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE,
    FOREIGN KEY (WorkOrderId) REFERENCES WorkOrders (Id) ON DELETE CASCADE,
    FOREIGN KEY (WarehouseId) REFERENCES Warehouses (Id)  ON DELETE CASCADE,
    FOREIGN KEY (SupplierId) REFERENCES Suppliers (Id)  ON DELETE CASCADE,
    FOREIGN KEY (UnitId) REFERENCES Units (Id)  ON DELETE CASCADE,
    UNIQUE (ParentId, ServerId)  ON CONFLICT ROLLBACK
)
";

            /// <summary>
            /// The inner join fills WorkOrderId from the parent task's ParentId and drops any old
            /// spare whose ParentId matches no task. QuantityUsed, QuantityApproved and UnitPrice
            /// start at 0, and the three new server id and currency columns are left NULL.
            /// </summary>
            internal const string SqlConvertWorkTaskSpares =
                                                             @"
INSERT INTO WorkTaskSpares (Id, UserProfileConnectionId, ServerId, Version, ParentId, ItemCode, ItemDescription, ItemType, SupplierId,
                            QuantityRequired, QuantityUsed, QuantityApproved, UnitPrice, 
                            WorkOrderId,
                            UnitId, WarehouseId)
                     SELECT S.Id, S.UserProfileConnectionId, S.ServerId, S.Version, S.ParentId, S.ItemCode, S.ItemDescription, S.ItemType, S.SupplierId,
                            S.QuantityRequired, 0, 0, 0, T.ParentId, S.UnitId, S.WarehouseId
                       FROM WorkTaskSpares_old S
                       JOIN WorkTasks T ON (T.Id = S.ParentId)
";

            /// <summary>
            /// WorkTaskSpareId is the primary key, so each spare has at most one offline state row.
            /// </summary>
            internal const string SqlCreateTableWorkTaskSparesOfflineState = @"
CREATE TABLE WorkTaskSparesOfflineState
(
    WorkTaskSpareId                INTEGER NOT NULL PRIMARY KEY, 
    QuantityRequired               DOUBLE,
    QuantityUsed                   DOUBLE,
    QuantityApproved               DOUBLE,
    UnitPrice                      DOUBLE,

    FOREIGN KEY (WorkTaskSpareId) REFERENCES WorkTaskSpares (Id)  ON DELETE CASCADE
)
";

            public const string SqlCreateTableWorkOrderChangeLog = @"
CREATE TABLE WorkOrderChangeLog (
    Id               INTEGER PRIMARY KEY NOT NULL,
    WorkOrderId      INTEGER NOT NULL,
    TaskId           INTEGER,
    TaskLabourId     INTEGER,
    Change           INTEGER NOT NULL,
    ChangeDate       BIGINT  NOT NULL,
    DocumentId       INTEGER,                    
    SnapshotId       TEXT    NOT NULL,
    GpsPosition      TEXT,
    ChangeReason     TEXT,
    TaskSpareId      INTEGER,
                    
    FOREIGN KEY (WorkOrderId) REFERENCES WorkOrders (Id) ON DELETE CASCADE,
    FOREIGN KEY (TaskId) REFERENCES WorkTasks (Id) ON DELETE CASCADE
    FOREIGN KEY (TaskLabourId) REFERENCES WorkTaskLabour (Id) ON DELETE CASCADE 
    FOREIGN KEY (TaskSpareId) REFERENCES WorkTaskSpares (Id) ON DELETE CASCADE 
)
";
        }
    }
}
