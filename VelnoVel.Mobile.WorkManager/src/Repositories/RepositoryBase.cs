using VelnoVel.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Plugins.Storage;
using SQLite;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public class RepositoryBase
    {
        public RepositoryBase(IDbStore dbStore)
        {
            // Every Run helper that opens a connection relies on DbStore, so a null store is
            // rejected here rather than at the first query.
            Check.ArgumentNotNull(dbStore, "dbStore");
            DbStore = dbStore;
        }

        protected IDbStore DbStore { get; set; }


        /// <summary>
        /// Fetches the MobileId of a record based on its ServerId 
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="userProfileConnectionId"></param>
        /// <param name="tableName"></param>
        /// <param name="serverId"></param>
        /// <returns></returns>
        protected int? FetchMobileIdForServerId(IDbConnection connection, int userProfileConnectionId, string tableName, long serverId)
        {
            // tableName is inserted into the SQL text as it stands, while the two ids are bound as
            // parameters, so callers must pass a fixed table name and never user input.
            var commandText = $"SELECT Id FROM {tableName} WHERE (UserProfileConnectionId = ?) AND (ServerId = ?)";
            int? result = null;

            // The EXISTS check runs first so that a missing row yields null; ExecuteScalar<int> on
            // no rows would otherwise give 0, which could be mistaken for a real Id. The lookup
            // costs two queries.
            if (connection.ExecuteScalar<bool>("SELECT EXISTS(" + commandText + ")", userProfileConnectionId, serverId))
            {
                result = connection.ExecuteScalar<int>(commandText, userProfileConnectionId, serverId);
            }

            return result;
        }

        /// <summary>
        /// returns a Dictionary where the key is the ServerId and the value is the MobileId
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="userProfileConnectionId"></param>
        /// <param name="tableName"></param>
        /// <param name="serverIdsFilter"></param>
        /// <returns></returns>
        public Dictionary<long, int> FetchMobileIdsForServerIds(IDbConnection connection, int userProfileConnectionId, string tableName, string serverIdsFilter)
        {
            // A null or empty filter returns an empty map without touching the database.
            if (string.IsNullOrEmpty(serverIdsFilter))
                return new Dictionary<long, int>();

            // Each comma-separated item is trimmed of spaces and single quotes and kept only if it
            // parses as an invariant-culture integer, then written back out as plain digits. Only
            // digits and an optional minus sign reach the IN list that is spliced into the SQL
            // text, so an item such as "'12'" becomes 12 and "abc" or "1;DROP" is dropped. For
            // example " '5', 7 ,x" becomes "5,7".
            var safeServerIds = serverIdsFilter.Split(',')
                .Select(s => long.TryParse(s.Trim().Trim('\''), NumberStyles.Integer, CultureInfo.InvariantCulture, out var id) ? (long?)id : null)
                .Where(id => id.HasValue)
                .Select(id => id.Value.ToString(CultureInfo.InvariantCulture))
                .ToList();
            // When every item is rejected, this returns early so that the query never runs with an
            // empty IN ().
            if (safeServerIds.Count == 0)
                return new Dictionary<long, int>();
            serverIdsFilter = string.Join(",", safeServerIds);

            // tableName is spliced in unchanged, like in FetchMobileIdForServerId. The aliases
            // ServerId and MobileId must match the property names of ServerMobileIds for
            // SQLite-net to map the columns.
            var commandText = $"SELECT ServerId, Id MobileId FROM {tableName} WHERE (UserProfileConnectionId = ?) AND (ServerId IN ({serverIdsFilter}))";
            // ToDictionary throws if two rows share a ServerId for the same
            // UserProfileConnectionId, so the table is expected to hold at most one row per
            // ServerId for each connection.
            return connection.Query<ServerMobileIds>(commandText, userProfileConnectionId).ToDictionary(rs => rs.ServerId, rs => rs.MobileId); ;
        }

        /// <summary>
        /// The row shape for the mapping query; its property names match the column aliases.
        /// </summary>
        protected class ServerMobileIds
        {
            public Int32 MobileId { get; set; }
            public Int64 ServerId { get; set; }
        }


        /// <summary>
        ///     This is a good choice for slow data retrieval functions that need an Async call to do processing.
        ///     It accepts an Action<IDBConnection> as an input, so that the function can do the work. The Action<IDBConnection>
        ///     will be run on the Task and will have its return value set to the T return value of the RunRepositoryTaskAsync().
        /// </summary>
        /// <typeparam name="T">A WorkData object that extends WorkDataRS</typeparam>
        /// <param name="action">An Action<IDBConnection> which will be run with a connection and its return value set as the T of the method</param>
        /// <param name="results">A Notification object</param>
        /// <param name="logMessage">The string used to log the beginning of this repository task</param>
        /// <returns>A WorkData object that extends WorkDataRS</returns>
        protected async Task<T> RunRepositoryTaskAsync<T>(Func<IDbConnection, Notification, Task<T>> action, Notification results, string logMessage)
        {
            // All the background variants catch only SQLiteException; that error is written to the
            // caller's Notification and the default of T is returned, so a default value can mean
            // failure. Any other exception faults the returned Task.
            return await Task.Run(async () => {
                var retVal = default(T);

                if (!string.IsNullOrEmpty(logMessage))
                    Logger.Debug(logMessage);

                try
                {
                    // The using block sits inside the try, so the connection is disposed before
                    // the catch runs; an awaited action must finish all of its work before
                    // returning, because the connection closes right after.
                    using (var connection = DbStore.CreateConnection("RunRepositoryTaskAsync"))
                    {
                        retVal = await action(connection, results);
                    }
                }
                catch (SQLiteException ex)
                {
                    results.Add(new NotificationItem(ex.Message));
                    Logger.Error(ex, logMessage + " - FAILED");
                }

                return retVal;
            }).ConfigureAwait(false);
        }

        /// <summary>
        ///     This is a good choice for slow data retrieval functions that need an Async call to do processing.
        ///     It accepts an Action<IDBConnection> as an input, so that the function can do the work. The Action<IDBConnection>
        ///     will be run on the Task and will have its return value set to the T return value of the RunRepositoryTaskAsync().
        /// </summary>
        /// <typeparam name="T">A WorkData object that extends WorkDataRS</typeparam>
        /// <param name="action">An Action<IDBConnection> which will be run with a connection and its return value set as the T of the method</param>
        /// <param name="results">A Notification object</param>
        /// <param name="logMessage">The string used to log the beginning of this repository task</param>
        /// <returns>A WorkData object that extends WorkDataRS</returns>
        protected async Task<T> RunRepositoryTaskAsync<T>(Func<IDbConnection, Notification, T> action, Notification results, string logMessage = null)
        {
            // This is the synchronous-delegate form of the task above. Work runs on a thread-pool
            // thread, and the delegate gets its own new connection each run.
            return await Task.Run(() => {
                var retVal = default(T);

                if (!string.IsNullOrEmpty(logMessage))
                    Logger.Debug(logMessage);

                try
                {
                    using (var connection = DbStore.CreateConnection("RunRepositoryTaskAsync"))
                    {
                        retVal = action(connection, results);
                    }
                }
                catch (SQLiteException ex)
                {
                    results.Add(new NotificationItem(ex.Message));
                    Logger.Error(ex, logMessage + " - FAILED");
                }

                return retVal;
            }).ConfigureAwait(false);
        }

        /// <summary>
        ///     This is a good choice for slow data retrieval functions that need an Async call to do processing.
        ///     It accepts an Action<IDBConnection> as an input, so that the function can do the work. The Action<IDBConnection>
        ///     will be run on the Task and will have its return value set to the T return value of the RunRepositoryTaskAsync().
        /// </summary>
        /// <typeparam name="T">A WorkData object that extends WorkDataRS</typeparam>
        /// <param name="action">An Action<IDBConnection> which will be run with a connection and its return value set as the T of the method</param>
        /// <param name="results">A Notification object</param>
        /// <param name="logMessage">The string used to log the beginning of this repository task</param>
        /// <returns>A WorkData object that extends WorkDataRS</returns>
        protected async Task<T> RunRepositoryTaskAsync<T>(Func<IDbConnection, T> action, Notification results, string logMessage)
        {
            // Unlike the other forms, the delegate gets no Notification. Only SQLite errors reach
            // results.
            return await Task.Run(() =>
            {
                var retVal = default(T);

                if (!string.IsNullOrEmpty(logMessage))
                    Logger.Debug(logMessage);

                try
                {
                    using (var connection = DbStore.CreateConnection("RunRepositoryTaskAsync"))
                    {
                        retVal = action(connection);
                    }
                }
                catch (SQLiteException ex)
                {
                    results.Add(new NotificationItem(ex.Message));
                    Logger.Error(ex, logMessage + " - FAILED");
                }

                return retVal;
            }).ConfigureAwait(false);
        }

        /// <summary>
        ///     This is a good choice for slow data retrieval functions that need an Async call to do processing.
        ///     It accepts a Func<IDbConnection, Notification> as an input, so that the function can do the work. The Func<IDbConnection, Notification>
        ///     will be run on the Task and the Notification it returns will be added to the Notification returned by RunRepositoryTaskAsync().
        /// </summary>
        /// <param name="action">A Func<IDbConnection, Notification> which will be run with a connection</param>
        /// <param name="logMessage">The string used to log the beginning of this repository task</param>
        /// <returns>A Notification object</returns>
        protected async Task<Notification> RunRepositoryTaskAsync(Func<IDbConnection, Notification> action, string logMessage)
        {
            // A new Notification is created for each run. The delegate's returned notifications
            // are merged into it, so the caller needs no Notification of its own.
            return await Task.Run(() => {
                var results = new Notification();
                if (!string.IsNullOrEmpty(logMessage))
                    Logger.Debug(logMessage);

                // Here the try is inside the using block, so the connection is still open in the
                // catch and a transaction begun by the action can be rolled back before disposal.
                using (var connection = DbStore.CreateConnection("RunRepositoryTaskAsync"))
                {
                    try
                    {
                        results.AddRange(action(connection));
                    }
                    catch (SQLiteException ex)
                    {
                        // Rollback runs only on SQLiteException; changes from a delegate that
                        // fails in another way are left to the connection's disposal.
                        connection.Rollback();
                        results.Add(new NotificationItem(ex.Message));
                        Logger.Error(ex, logMessage + " - FAILED");
                    }
                }

                return results;
            }).ConfigureAwait(false);
        }

        protected async Task<Notification> RunRepositoryTaskAsync(Action<IDbConnection> action, string logMessage)
        {
            return await Task.Run(() => {
                var results = new Notification();
                if (!string.IsNullOrEmpty(logMessage))
                    Logger.Debug(logMessage);

                using (var connection = DbStore.CreateConnection("RunRepositoryTaskAsync"))
                {
                    try
                    {
                        action(connection);
                    }
                    catch (SQLiteException ex)
                    {
                        // This matches the rollback in the Func variant above. A transaction the
                        // action opened on this connection is undone before the connection is
                        // disposed.
                        connection.Rollback();
                        results.Add(new NotificationItem(ex.Message));
                        Logger.Error(ex, logMessage + " - FAILED");
                    }
                }

                return results;
            }).ConfigureAwait(false);
        }

        protected async Task<Notification> RunRepositoryTaskAsync(Func<IDbConnection, Task<Notification>> action, string logMessage)
        {
            // This async variant has no rollback, and its connection is already disposed by the
            // time the catch runs.
            return await Task.Run(async () => {
                var results = new Notification();
                if (!string.IsNullOrEmpty(logMessage))
                    Logger.Debug(logMessage);

                try
                {
                    using (var connection = DbStore.CreateConnection("RunRepositoryTaskAsync"))
                    {
                        results.AddRange(await action(connection));
                    }
                }
                catch (SQLiteException ex)
                {
                    results.Add(new NotificationItem(ex.Message));
                    Logger.Error(ex, logMessage + " - FAILED");
                }

                return results;
            }).ConfigureAwait(false);
        }

        /// <summary>
        ///     This is a good choice when you need to do processing on the main thread (such as when doing a database transaction)
        ///     but you also need to return a value instead of a Notification. This method accepts a Func<Notification, T> as input,
        ///     so that the function can do its work on a repository unit of work and so that it can set its value to the T return
        ///     value of this RunRepositoryTaskOnCurrentThread.
        /// </summary>
        /// <typeparam name="T">A WorkData object that extends WorkDataRS</typeparam>
        /// <param name="action">An Func<Notification, T> which will be run on a repository unit of work</param>
        /// <param name="results">A Notification object</param>
        /// <param name="logMessage">The string used to log the beginning of this repository task</param>
        /// <returns>A WorkData object that extends WorkDataRS</returns>
        protected T RunRepositoryTaskOnCurrentThread<T>(Func<Notification, T> action, Notification results, string logMessage = null)
        {
            // No connection is opened here. The action must get its own database access, and it
            // runs synchronously on the caller's thread, so it blocks that thread.
            var retVal = default(T);
            if (!string.IsNullOrEmpty(logMessage))
                Logger.Debug(logMessage);

            try
            {
                // Only SQLiteException is turned into a notification; on that error the default of
                // T is returned, and anything else propagates to the caller.
                retVal = action(results);
            }
            catch (SQLiteException ex)
            {
                results.Add(new NotificationItem(ex.Message));
                Logger.Error(ex, logMessage + " - FAILED");
            }

            return retVal;
        }

        /// <summary>
        ///     This is a good choice when you need to do processing on the main thread (such as when doing a database transaction)
        ///     It accepts a Action<Notification> so that the function can do the work on a RepositoryUnitOfWork and add its
        ///     notifications to the returned Notification.
        /// </summary>
        /// <param name="action">An Action<Notification> which will be run on a repository unit of work</param>
        /// <param name="logMessage">The string used to log the beginning of this repository task</param>
        /// <returns>A Notification object</returns>
        protected Notification RunRepositoryTaskOnCurrentThread(Action<Notification> action, string logMessage)
        {
            // Returns an empty Notification on success unless the action adds items itself.
            var results = new Notification();
            if (!string.IsNullOrEmpty(logMessage))
                Logger.Debug(logMessage);

            try
            {
                action(results);
            }
            catch (SQLiteException ex)
            {
                results.Add(new NotificationItem(ex.Message));
                Logger.Error(ex, logMessage + " - FAILED");
            }

            return results;
        }

        /// <summary>
        ///     This is a good choice when you need to do processing on the main thread (such as when doing a database transaction)
        ///     It accepts a Action so that the function can do the work on a RepositoryUnitOfWork. Database errors are
        ///     returned in a Notification.
        /// </summary>
        /// <param name="action">An Action which will be run on a repository unit of work</param>
        /// <param name="logMessage">The string used to log the beginning of this repository task</param>
        /// <returns>A Notification object</returns>
        protected Notification RunRepositoryTaskOnCurrentThread(Action action, string logMessage)
        {
            // The action cannot report into the Notification; it will hold at most the one SQLite
            // error caught below.
            var results = new Notification();
            if (!string.IsNullOrEmpty(logMessage))
                Logger.Debug(logMessage);

            try
            {
                action();
            }
            catch (SQLiteException ex)
            {
                results.Add(new NotificationItem(ex.Message));
                Logger.Error(ex, logMessage + " - FAILED");
            }

            return results;
        }

        /// <summary>
        ///     This is a good choice when you need to do processing on the main thread (such as when doing a database transaction)
        ///     but you also need to return a value instead of a Notification. This method accepts a Func<IDbConnection, Notification, T> as input,
        ///     so that the function can do its work with a connection and so that it can set its value to the T return
        ///     value of this RunRepositoryTaskOnCurrentThread.
        /// </summary>
        /// <typeparam name="T">A WorkData object that extends WorkDataRS</typeparam>
        /// <param name="action">An Func<IDbConnection, Notification, T> which will be run with a connection</param>
        /// <param name="results">A Notification object</param>
        /// <param name="logMessage">The string used to log the beginning of this repository task</param>
        /// <returns>A WorkData object that extends WorkDataRS</returns>
        protected T RunRepositoryTaskOnCurrentThread<T>(Func<IDbConnection, Notification, T> action, Notification results, string logMessage)
        {
            var retVal = default(T);
            if (!string.IsNullOrEmpty(logMessage))
                Logger.Debug(logMessage);

            try
            {
                // A connection is opened and disposed on the calling thread for each call, unlike
                // the background variants, which run on the thread pool.
                using (var connection = DbStore.CreateConnection("RunRepositoryTaskOnCurrentThread"))
                {
                    retVal = action(connection, results);
                }
            }
            catch (SQLiteException ex)
            {
                results.Add(new NotificationItem(ex.Message));
                Logger.Error(ex, logMessage + " - FAILED");
            }

            return retVal;
        }
    }
}
