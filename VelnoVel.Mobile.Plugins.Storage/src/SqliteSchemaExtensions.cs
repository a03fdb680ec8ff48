using System.Collections.Generic;
using System.Linq;
using VelnoVel.Mobile.Plugins.Storage;

namespace FendezoXam.Sqlite.Extensions
{
    /// <summary>
    /// Reads the schema of a SQLite table through a store connection.
    /// </summary>
    public static class SqliteSchemaExtensions
    {
        /// <summary>
        /// The table's column names in their declared order; empty when the table does not exist.
        /// </summary>
        public static List<string> GetColumnNames(this IDbConnection cnn, string tableName)
        {
            return cnn.Query<TableColumn>("SELECT name AS Name FROM pragma_table_info(?)", tableName).Select(c => c.Name).ToList();
        }

        private class TableColumn
        {
            public string Name { get; set; }
        }
    }
}
