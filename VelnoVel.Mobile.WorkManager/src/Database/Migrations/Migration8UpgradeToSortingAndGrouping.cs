/*
 * Replaces the two sorting flags in WorkOrdersListSettings with row-based sorting and grouping
 * tables. RunMigration first creates ListGroupingColumns and ListSortingColumns.
 * ConvertWorkOrderListSettings then writes one ListSortingColumns row per existing settings row.
 * Only after that are SortByCompleteBy and SortDirectionAscending removed. The order matters
 * because the conversion query selects those two columns and would fail once they are gone.
 * ListGroupingColumns is created but left empty.
 */
using VelnoVel.Mobile.Plugins.Storage;
using System.Collections.Generic;

namespace VelnoVel.Mobile.WorkManager.Database.Migrations
{
    /// <summary>
    /// Row shape for the query in ConvertWorkOrderListSettings; its property names match the
    /// selected column names.
    /// </summary>
    public class OldWorkOrderListSettingFields
    {
        public bool SortByCompleteBy { get; set; }
        public bool SortDirectionAscending { get; set; }
        public int UserProfileConnectionId { get; set; }
    }

    public class Migration8UpgradeToSortingAndGrouping : IDataMigrator
    {
        public void RunMigration(IDbConnection cnn)
        {
            // adding new tables for sorting and grouping
            cnn.Execute(SqlConstants.SqlCreateTableListGroupingColumns);
            cnn.Execute(SqlConstants.SqlCreateTableListSortingColumns);

            // Needs ListSortingColumns to exist already, and must run before the column removal
            // below.
            ConvertWorkOrderListSettings(cnn);

            // since we are moving to n and n combination of grouping and sorting options, we need to remove the columns that describes this in the old sorting and grouping queries 
            MigrationUtils.RemoveColumnsInTable(cnn, SqlConstants.SqlCreateTableWorkOrdersListSettings, "WorkOrdersListSettings", new List<string> { "SortByCompleteBy", "SortDirectionAscending" }, false);
        }


        /// <summary>
        /// For example, with settings rows for connections 4 and 9 it inserts Id 1 for connection 4
        /// and Id 2 for connection 9. Each row gets ListType 1, SeqNr 1, ColumnName CompleteBy and
        /// IsAscending true. With no settings rows, nothing is inserted.
        /// </summary>
        private void ConvertWorkOrderListSettings(IDbConnection cnn)
        {
            List<OldWorkOrderListSettingFields> existingColumns = cnn.Query<OldWorkOrderListSettingFields>("SELECT UserProfileConnectionId, SortByCompleteBy, SortDirectionAscending FROM WorkOrdersListSettings");
            // Ids are set explicitly starting at 1. ListSortingColumns was created just before
            // this call, so these ids cannot clash with existing rows.
            int sortingId = 1;
            int workOrderListType = 1;
            
            foreach (OldWorkOrderListSettingFields workOrderSortingSettingFields in existingColumns)
            {
                // The six ? placeholders are bound in order to the six arguments that follow.
                cnn.Execute("\nINSERT INTO ListSortingColumns (Id, UserProfileConnectionId, ListType, SeqNr, ColumnName, IsAscending) VALUES (?, ?, ?, ?, ?, ?)",
                                sortingId, workOrderSortingSettingFields.UserProfileConnectionId, workOrderListType, 1, "CompleteBy", true);

                ++sortingId;
            }
        }

        private static class SqlConstants
        {
            // List Settings
            public const string SqlCreateTableListGroupingColumns =
            @"
CREATE TABLE ListGroupingColumns
(
    Id                          INTEGER PRIMARY KEY,
    UserProfileConnectionId     INTEGER NOT NULL, 
    ListType                    INTEGER NOT NULL DEFAULT (0),
    SeqNr                       INTEGER NOT NULL DEFAULT (0),
    ColumnName                  TEXT NOT NULL,
                    
    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE
)
";

            public const string SqlCreateTableListSortingColumns =
            @"
CREATE TABLE ListSortingColumns
(
    Id                          INTEGER PRIMARY KEY,
    UserProfileConnectionId     INTEGER NOT NULL, 
    ListType                    INTEGER NOT NULL DEFAULT (0),
    SeqNr                       INTEGER NOT NULL DEFAULT (0),
    ColumnName                  TEXT NOT NULL,
    IsAscending                 BOOLEAN DEFAULT (1),
                    
    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE
)
";
            /// <summary>
            /// Definition handed to RemoveColumnsInTable. It already lacks SortByCompleteBy and
            /// SortDirectionAscending, the two columns being removed, while the filter, search and
            /// SortByMobileStatus columns remain.
            /// </summary>
            public const string SqlCreateTableWorkOrdersListSettings =
            @"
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

    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE
)
";
        }

    }
}
