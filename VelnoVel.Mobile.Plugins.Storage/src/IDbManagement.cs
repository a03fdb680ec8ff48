using System;
using System.Linq.Expressions;

namespace VelnoVel.Mobile.Plugins.Storage
{
    /// <summary>
    /// Provides ancillary and database level functions.
    /// </summary>
    public interface IDbManagement
    {
        /// <summary>
        /// Used to create an index into the database (on the given table defintion). This
        /// is typically used when creating indexes. Otherwise, use the PrimaryKey
        /// and AutoIncrement options that come standard when defining the table.
        /// </summary>
        /// <param name="indexName">The index name, which is typically postfixed with idx</param>
        /// <param name="tableName">The name of the table where the index will be registered</param>
        /// <param name="columnName">The name of the column where the index is defined on</param>
        /// <param name="unique">Indicates whether the index values should be unique or not</param>
        int CreateIndex(string indexName, string tableName, string columnName, bool unique = false);

        /// <summary>
        /// Creates an index
        /// </summary>
        void CreateIndex<T>(Expression<Func<T, object>> property, bool unique = false);

        /// <summary>
        /// Used to create a table for the given database definition. The database
        /// definition is available as an IStorable implementation.
        /// </summary>
        int CreateTable<T>() where T : new();

        /// <summary>
        /// Used to drop a table from the database.
        /// </summary>
        int DropTable<T>() where T : new();
    }
}
