using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using SQLite;

namespace VelnoVel.Mobile.Plugins.Storage
{
    /// <summary>
    /// Provides a connection to the database, which allows us to execute commands
    /// and queries against the database.
    /// </summary>
    public interface IDbConnection : IDisposable
    {
        /// <summary>
        /// Required before any backup of the database can be performed.
        /// </summary>
        string Backup();

        /// <summary>
        /// Indicates whether there are any records within the associated table.
        /// </summary>
        bool AnyRecords(string tableName);

        /// <summary>
        /// Indicates whether the connection is in transaction.
        /// </summary>
        bool IsInTransaction { get; }

        /// <summary>
        /// Starts a new transaction
        /// </summary>
        void BeginTransaction();

        /// <summary>
        /// Commits a started transaction.
        /// </summary>
        void Commit();

        // using item instead of (object id)
        int Delete(object item);
        /// <summary>
        /// Deletes the row of T's table whose primary key matches; returns rows removed.
        /// </summary>
        int Delete<T>(object primaryKey);
        /// <summary>
        /// Empties T's table, keeping the table itself.
        /// </summary>
        int DeleteAll<T>();
        /// <summary>
        /// Returns the number of rows changed.
        /// </summary>
        int Execute(string query, params object[] args);
        T ExecuteScalar<T>(string query, params object[] args);
        T Find<T>(object primaryKey) where T : class, new();
        T Find<T>(Expression<Func<T, bool>> predicate) where T : class, new();
        /// <summary>
        /// Returns the number of rows inserted.
        /// </summary>
        int Insert(object item);

        /// <summary>
        /// Inserts all the records, based on the Table mappings that have predefined
        /// </summary>
        int InsertAll(IEnumerable items);

        /// <summary>
        /// Returns the summed row counts; 0 for null.
        /// </summary>
        int InsertOrReplace(IEnumerable items);
        int InsertOrReplace(object item);
        /// <summary>
        /// Never returns null.
        /// </summary>
        List<T> Query<T>(string sql, params object[] args) where T : class, new();
        void Release(string savepoint);
        void Rollback();
        void RollbackTo(string savepoint);
        /// <summary>
        /// Commits if the action finishes and rolls back if it throws.
        /// </summary>
        void RunInTransaction(Action action);
        /// <summary>
        /// Returns the savepoint name to pass to Release or RollbackTo.
        /// </summary>
        string SaveTransactionPoint();
        TableQuery<T> Table<T>() where T : class, new();

        /// <summary>
        /// Updates the record
        /// </summary>
        int Update(object item);

        /// <summary>
        /// Obtains the last auto incremented primary key
        /// </summary>
        int GetAutoIncrementPrimaryKey(string tableName);
    }
}
