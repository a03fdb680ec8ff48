/*
 * Wraps a single SQLite connection behind IDbConnection and IDbManagement, forwarding nearly every
 * call unchanged to the underlying SQLiteConnection. Table names placed into raw SQL are first
 * double-quoted by QuoteIdentifier. Disposal closes the connection once and then runs the callback
 * given at construction, which SQLiteDbFactoryBase uses to release its connection lock so the next
 * connection can be created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using static VelnoVel.Mobile.Core.Mxp;
using SQLite;

namespace VelnoVel.Mobile.Plugins.Storage
{
    internal class SQLiteDbConnection : IDbConnection, IDbManagement
    {
        /// <summary>
        /// Runs after the wrapped connection is disposed, so the creator learns that the connection
        /// has closed.
        /// </summary>
        private readonly Action _disposeCallback;

        public SQLiteDbConnection(SQLiteConnection connection, Action disposeCallback)
        {
            Check.ArgumentNotNull(connection, "connection");

            this.Connection = connection;

            this._disposeCallback = disposeCallback;
        }

        public string Backup()
        {
            throw new NotImplementedException("QZ: Connection.Backup is not implemented");
        }

        public bool IsInTransaction
        {
            get { return this.Connection.IsInTransaction; }
        }

        public bool AnyRecords(string tableName)
        {
            // EXISTS yields 1 when the table has at least one row and 0 otherwise, and the scalar
            // read turns that into true or false.
            var sql = string.Format(CultureInfo.InvariantCulture, "SELECT EXISTS(SELECT 1 FROM {0})", QuoteIdentifier(tableName));

            bool result = this.Connection.ExecuteScalar<bool>(sql);

            return result;
        }

        public void BeginTransaction()
        {
            this.Connection.BeginTransaction();
        }

        public void Commit()
        {
            this.Connection.Commit();
        }

        public int Delete(object item)
        {
            return this.Connection.Delete(item);
        }

        public int Delete<T>(object primaryKey)
        {
            return this.Connection.Delete<T>(primaryKey);
        }

        public int DeleteAll<T>()
        {
            return this.Connection.DeleteAll<T>();
        }

        public int Execute(string query, params object[] args)
        {
            return this.Connection.Execute(query, args);
        }

        public T ExecuteScalar<T>(string query, params object[] args)
        {
            return this.Connection.ExecuteScalar<T>(query, args);
        }

        public T Find<T>(object primaryKey) where T : class, new()
        {
            return this.Connection.Find<T>(primaryKey);
        }

        public T Find<T>(Expression<Func<T, bool>> predicate) where T : class, new()
        {
            return this.Connection.Find(predicate);
        }

        public int Insert(object item)
        {
            return this.Connection.Insert(item);
        }

        public int InsertAll(IEnumerable items)
        {
            // The true argument has the library insert all items inside one transaction.
            return this.Connection.InsertAll(items, true);
        }

        public int InsertOrReplace(IEnumerable items)
        {
            // A null sequence inserts nothing and reports zero rows instead of throwing.
            if (items == null)
                return 0;

            var count = 0;
            // Unlike InsertAll, each item is written separately with no enclosing transaction, and
            // the per-item row counts are summed, so three items that each insert or replace one
            // row return 3.
            foreach (var item in items)
                count += this.Connection.InsertOrReplace(item);

            return count;
        }

        public int InsertOrReplace(object item)
        {
            return this.Connection.InsertOrReplace(item);
        }

        public List<T> Query<T>(string sql, params object[] args) where T : class, new()
        {
            var results = this.Connection.Query<T>(sql, args);

            // Callers get a list they can enumerate, never null.
            if (results == null)
                results = new List<T>();

            return results;
        }

        public void Release(string savepoint)
        {
            this.Connection.Release(savepoint);
        }

        public void Rollback()
        {
            this.Connection.Rollback();
        }

        public void RollbackTo(string savepoint)
        {
            this.Connection.RollbackTo(savepoint);
        }

        public void RunInTransaction(Action action)
        {
            this.Connection.RunInTransaction(action);
        }

        public string SaveTransactionPoint()
        {
            return this.Connection.SaveTransactionPoint();
        }

        public TableQuery<T> Table<T>() where T : class, new()
        {
            return this.Connection.Table<T>();
        }

        public int Update(object item)
        {
            return this.Connection.Update(item);
        }

        public int GetAutoIncrementPrimaryKey(string tableName)
        {
            const string GetLastRowId = "SELECT last_insert_rowid() FROM ";

            // last_insert_rowid() is the rowid most recently inserted on this connection;
            // selecting it FROM the quoted table repeats it once per row, and the scalar read
            // takes the first.
            var id = this.Connection.ExecuteScalar<int>(GetLastRowId + QuoteIdentifier(tableName));

            return id;
        }

        private static string QuoteIdentifier(string name)
        {
            // Wraps the name in double quotes and doubles any embedded quote, so a name my"tbl
            // becomes "my""tbl"; null is treated as an empty name.
            return "\"" + (name ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }

        private SQLiteConnection Connection { get; set; }

        public void Dispose()
        {
            // The null check means only the first call disposes the connection and fires the
            // callback, while later calls only log.
            if (this.Connection != null)
            {
                this.Connection.Dispose();
                this.Connection = null;

                // Runs after the connection is cleared, so the lock is released only once the
                // underlying handle is closed.
                this._disposeCallback();
            }

            Logger.Trace("Storage: Connection [{0}] - disposed", this.GetHashCode());
        }

        #region IDbManagement

        public int CreateIndex(string indexName, string tableName, string columnName, bool unique = false)
        {
            return this.Connection.CreateIndex(indexName, tableName, columnName, unique);
        }

        public void CreateIndex<T>(Expression<Func<T, object>> property, bool unique = false)
        {
            this.Connection.CreateIndex<T>(property, unique);
        }

        public int CreateTable<T>() where T : new()
        {
            // The library's table-creation result is cast to its integer code to fit the
            // interface.
            return (int)this.Connection.CreateTable<T>();
        }

        public int DropTable<T>() where T : new()
        {
            return this.Connection.DropTable<T>();
        }
        #endregion
    }
}
