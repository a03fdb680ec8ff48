using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FendezoXam.Sqlite.Extensions;

namespace VelnoVel.Mobile.Plugins.Storage
{
    /// <summary>
    /// Schema migrations that SQLite's ALTER TABLE cannot do: each one rebuilds a table from its full CREATE TABLE
    /// text. The existing table is renamed to its former name (by default the table name plus "_old"), the new table
    /// is created, the rows are copied across and the former table is dropped unless dropFormer is false, in which
    /// case it stays until the next rebuild of the same table. All of it runs in one transaction, with foreign keys
    /// off so that no cascade fires and no reference is rewritten to the former table.
    /// </summary>
    public static class MigrationUtils
    {
        private const string FormerSuffix = "_old";

        /// <summary>
        /// Rebuilds the table with the new definition. Every column the former table shares with the new one keeps
        /// its values; the new columns, which the former table lacks, start empty (or at their default).
        /// </summary>
        public static void AddColumnsInTable(IDbConnection cnn, string createTableSql, string tableName, List<string> newColumnNames,
            string formerTableName = null, bool dropFormer = true)
        {
            RebuildTable(cnn, createTableSql, tableName, formerTableName, dropFormer,
                former => CopyRows(cnn, tableName, former, column => column));
        }

        /// <summary>
        /// Rebuilds the table with the new definition and fills it with the given SQL, which reads from the former
        /// table by its former name.
        /// </summary>
        public static void AddColumnsInTableWithCustomSqL(IDbConnection cnn, string createTableSql, string tableName,
            string formerTableName, string convertSql, bool dropFormer)
        {
            RebuildTable(cnn, createTableSql, tableName, formerTableName, dropFormer, former => cnn.Execute(convertSql));
        }

        /// <summary>
        /// Rebuilds the table with the given definition, keeping the values of every column it shares with the old one.
        /// </summary>
        public static void ReCreateTable(IDbConnection cnn, string createTableSql, string tableName, string formerTableName = null,
            bool dropFormer = true)
        {
            AddColumnsInTable(cnn, createTableSql, tableName, new List<string>(), formerTableName, dropFormer);
        }

        /// <summary>
        /// Rebuilds the table without the named columns; the other columns keep their values.
        /// </summary>
        public static void RemoveColumnsInTable(IDbConnection cnn, string createTableSql, string tableName, List<string> removedColumnNames,
            bool dropFormer = true)
        {
            RebuildTable(cnn, createTableSql, tableName, null, dropFormer,
                former => CopyRows(cnn, tableName, former, column => removedColumnNames.Contains(column, StringComparer.OrdinalIgnoreCase) ? null : column));
        }

        /// <summary>
        /// Rebuilds the table under a definition that uses the new column names; renamedColumns maps each old name to
        /// its new one and the values move with them.
        /// </summary>
        public static void RenameColumnsInTable(IDbConnection cnn, string createTableSql, string tableName, Dictionary<string, string> renamedColumns,
            bool dropFormer = true)
        {
            RebuildTable(cnn, createTableSql, tableName, null, dropFormer,
                former => CopyRows(cnn, tableName, former, column =>
                    renamedColumns.FirstOrDefault(pair => string.Equals(pair.Value, column, StringComparison.OrdinalIgnoreCase)).Key ?? column));
        }

        private static void RebuildTable(IDbConnection cnn, string createTableSql, string tableName, string formerTableName, bool dropFormer,
            Action<string> fill)
        {
            var former = string.IsNullOrEmpty(formerTableName) ? tableName + FormerSuffix : formerTableName;
            var foreignKeys = cnn.ExecuteScalar<int>("PRAGMA foreign_keys") == 1;
            var legacyAlterTable = cnn.ExecuteScalar<int>("PRAGMA legacy_alter_table") == 1;

            // Both must be set outside the transaction: with foreign keys on, the rename would point every reference
            // to the former table and dropping it would delete the rows that cascade from it.
            cnn.Execute("PRAGMA foreign_keys = OFF");
            cnn.Execute("PRAGMA legacy_alter_table = ON");
            try
            {
                cnn.RunInTransaction(() =>
                {
                    cnn.Execute("DROP TABLE IF EXISTS " + Quote(former));
                    cnn.Execute(string.Format(CultureInfo.InvariantCulture, "ALTER TABLE {0} RENAME TO {1}", Quote(tableName), Quote(former)));
                    cnn.Execute(createTableSql);
                    fill(former);
                    if (dropFormer)
                    {
                        cnn.Execute("DROP TABLE " + Quote(former));
                    }
                });
            }
            finally
            {
                cnn.Execute("PRAGMA legacy_alter_table = " + (legacyAlterTable ? "ON" : "OFF"));
                cnn.Execute("PRAGMA foreign_keys = " + (foreignKeys ? "ON" : "OFF"));
            }
        }

        /// <summary>
        /// Copies every row of the former table into the new one. sourceOf names the former column that fills a column
        /// of the new table, or null when it stays empty; a source the former table does not have is skipped.
        /// </summary>
        private static void CopyRows(IDbConnection cnn, string tableName, string former, Func<string, string> sourceOf)
        {
            var formerColumns = cnn.GetColumnNames(former);
            var pairs = cnn.GetColumnNames(tableName)
                .Select(column => new { Target = column, Source = sourceOf(column) })
                .Where(pair => pair.Source != null && formerColumns.Contains(pair.Source, StringComparer.OrdinalIgnoreCase))
                .ToList();
            if (pairs.Count == 0)
            {
                return;
            }

            cnn.Execute(string.Format(CultureInfo.InvariantCulture, "INSERT INTO {0} ({1}) SELECT {2} FROM {3}", Quote(tableName),
                string.Join(", ", pairs.Select(pair => Quote(pair.Target))), string.Join(", ", pairs.Select(pair => Quote(pair.Source))), Quote(former)));
        }

        private static string Quote(string identifier)
        {
            return "\"" + identifier.Replace("\"", "\"\"") + "\"";
        }
    }
}
