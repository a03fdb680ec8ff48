/*
 * Keeps per-work-order error records in the WorkOrderErrors table and answers queries about them.
 * Synchronous methods run on the caller's thread against a connection the caller supplies. Async
 * methods get their connection from RunRepositoryTaskAsync. Saving an error first deletes matching
 * rows for the same path and error type inside a transaction point, then inserts the new row.
 * Saves and path-based deletes then evict related cache entries and publish
 * WorkOrderErrorsUpdatedEvent. Deletes by id set, labour id or work order id touch only the table
 * and raise no event.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Cache;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories.Builders;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public class WorkOrderErrorsRepository : RepositoryBase, IWorkOrderErrorsRepository
    {
        /// <summary>
        /// Cache whose work order, work task and spare entries InvalidateCaches removes whenever
        /// errors are saved or deleted by path.
        /// </summary>
        private readonly IOfflineCache _cache;
        /// <summary>
        /// Builds the parameterized statements used for path-based select, insert and delete, and
        /// for the delete by row id set.
        /// </summary>
        private readonly WorkOrderErrorsSqlBuilder _sqlBuilder = new WorkOrderErrorsSqlBuilder();

        /// <summary>
        /// Each ? is a positional parameter, bound in order from the extra arguments passed to
        /// Query or ExecuteScalar.
        /// </summary>
        private static class SqlConstants
        {
            public const string FetchAllWorkOrderErrors = @"SELECT * FROM WorkOrderErrors WHERE (UserProfileConnectionId = ?)";
            public const string FetchWorkOrderErrorCount = @"SELECT COUNT(Error) AS ErrorCount FROM WorkOrderErrors WHERE (WorkOrderId = ?)";
            /// <summary>
            /// Grouping yields one row per work order that has at least one error. Work orders with
            /// no errors do not appear in the result.
            /// </summary>
            public const string FetchWorkOrderErrorCounts = @"SELECT WorkOrderId, COUNT(Error) AS ErrorCount FROM WorkOrderErrors WHERE (UserProfileConnectionId = ?) GROUP BY WorkOrderId";
            public const string FetchWorkOrderErrors = @"SELECT * FROM WorkOrderErrors WHERE (WorkOrderId = ?)";
            /// <summary>
            /// EXISTS yields 0 or 1, which ExecuteScalar&lt;bool&gt; reads as false or true.
            /// </summary>
            public const string HasErrorsForUserProfileConnection = @"SELECT EXISTS(SELECT 1 FROM WorkOrderErrors WHERE (UserProfileConnectionId = ?))";
            /// <summary>
            /// The three placeholders are bound in order: work order id, then
            /// ErrorType.DownloadSave, then ErrorType.DownloadDelete.
            /// </summary>
            public const string HasDownloadErrors = @"SELECT EXISTS(SELECT 1 FROM WorkOrderErrors WHERE (WorkOrderId = ?) AND ((ErrorType = ?) || (ErrorType = ?)))";
        }
        
        public WorkOrderErrorsRepository(IDbStore dbStore, IOfflineCache cache) : base(dbStore)
        {
            _cache = cache;
        }

        public Notification ClearLabourDownloadErrors(IDbConnection connection, IEnumerable<int> labourIds)
        {
            // The ids are formatted into the IN list as text. Only the error type is bound as a
            // parameter.
            const string sqlFormat = "DELETE FROM WorkOrderErrors WHERE WorkTaskLabourId IN ({0}) AND ErrorType = ?";

            // For ids 3 and 7 this gives "3, 7", so the statement reads IN (3, 7). An empty
            // sequence gives an empty string.
            var labourFilter = string.Join(", ", labourIds);
            var taskName = $"Errors Repository: Delete Labour Download Errors: {labourFilter}";
            // With no ids there is nothing to delete, so success is returned without running a
            // DELETE with an empty IN list.
            if (string.IsNullOrEmpty(labourFilter))
            {
                return Notification.Success();
            }

            var notification = RunRepositoryTaskOnCurrentThread(notification =>
                                                                 {
                                                                     var statement = string.Format(sqlFormat, labourFilter);

                                                                     // Unlike DeleteErrors, this neither invalidates
                                                                     // cache entries nor publishes an update event.
                                                                     connection.Execute(statement, new object[] { ErrorType.DownloadSave });

                                                                     return;
                                                                 }, taskName);

            return notification;
        }

        public Notification ClearWorkOrderDownloadErrors(IDbConnection connection, IEnumerable<int> workOrderIds)
        {
            // Removes only work-order-level download errors, meaning rows not tied to a document,
            // task or labour line. Spare and downtime columns are not filtered here.
            const string sqlFormat = "DELETE FROM WorkOrderErrors WHERE WorkOrderId IN ({0}) AND ErrorType = ? AND DocumentId IS NULL AND WorkTaskId IS NULL AND WorkTaskLabourId IS NULL";

            var workOrderFilter = string.Join(", ", workOrderIds);
            var taskName = $"Errors Repository: Delete WorkOrder Download Errors: {workOrderFilter}";
            if (string.IsNullOrEmpty(workOrderFilter))
            {
                return Notification.Success();
            }

            var notification = RunRepositoryTaskOnCurrentThread(notification =>
                                                                 {
                                                                     var statement = string.Format(sqlFormat, workOrderFilter);

                                                                     connection.Execute(statement, new object []{ ErrorType.DownloadSave });

                                                                     return;
                                                                 }, taskName);

            return notification;
        }

        public Notification DeleteErrors(IDbConnection connection, IErrorPath errorPath, ErrorType errorType)
        {
            // ConstructMessage is passed a null error text, so the task name lists only the path
            // fields and the error type.
            var taskName = $"Errors Repository: Delete WorkOrder Errors:{ConstructMessage(errorPath, errorType, null)}";

            var notification = RunRepositoryTaskOnCurrentThread(notification =>
                                                                 {
                                                                     // ClearWorkOrderErrors always returns true, so the
                                                                     // event below is raised whenever the delete does not
                                                                     // throw.
                                                                     if (ClearWorkOrderErrors(connection, errorPath, errorType))
                                                                     {
                                                                         // The deleted list holds one error rebuilt from the
                                                                         // path and type, with null text, not the rows
                                                                         // actually removed. It is used for cache
                                                                         // invalidation and by event subscribers.
                                                                         RaiseUpdatedEvent(new List<WorkOrderError>(), new List<WorkOrderError> { CreateError(errorPath, errorType, null) });
                                                                     }

                                                                     return;
                                                                 }, taskName);

            return notification;
        }

        public async Task<Notification> DeleteErrorsAsync(IErrorPath errorPath, ErrorType errorType)
        {
            var taskName = $"Errors Repository: Delete WorkOrder Errors:{ConstructMessage(errorPath, errorType, null)}";

            // Same steps as DeleteErrors, but the connection comes from RunRepositoryTaskAsync
            // instead of the caller.
            var notification = await RunRepositoryTaskAsync(connection =>
            {
                if (ClearWorkOrderErrors(connection, errorPath, errorType))
                {
                    RaiseUpdatedEvent(new List<WorkOrderError>(), new List<WorkOrderError> { CreateError(errorPath, errorType, null) });
                }

                return;
            }, taskName);

            return notification;

        }

        /// <summary>
        /// Deletes rows by id through the builder. No cache entries are evicted and no event is
        /// published.
        /// </summary>
        public async Task<Notification> DeleteErrorsWithoutRaisingEventAsync(HashSet<int> ids)
        {
            var taskName = "Errors Repository: Delete WorkOrder Errors";

            var notification = await RunRepositoryTaskAsync(connection =>
            {
                var result = _sqlBuilder.CreateDeleteStatement(ids);
                connection.Execute(result.Statement, result.Parameters);

                return;
            }, taskName);

            return notification;
        }

        public async Task<List<WorkOrderError>> FetchErrorsAsync(int workOrderId, Notification results)
        {
            // The caller's results notification is handed to the task runner, and the query rows
            // come back as the task's value.
            var errors = await RunRepositoryTaskAsync((connection, notification) =>
            {
                const string sql = SqlConstants.FetchWorkOrderErrors;

                // workOrderId fills the single ? in the WHERE clause.
                var queryResult = connection.Query<WorkOrderError>(sql, workOrderId);

                return queryResult;
            }, results);

            return errors;
        }

        /// <summary>
        /// Synchronous counterpart of FetchErrorsAsync(int, ...), running on the caller's
        /// connection and thread.
        /// </summary>
        public List<WorkOrderError> FetchErrors(IDbConnection connection, int workOrderId, Notification results)
        {
            var taskName = $"Errors Repository: Fetch WorkOrder Errors for {workOrderId}";

            var errors = RunRepositoryTaskOnCurrentThread(notification =>
            {
                const string sql = SqlConstants.FetchWorkOrderErrors;

                var queryResult = connection.Query<WorkOrderError>(sql, workOrderId);

                return queryResult;
            }, results, taskName);

            return errors;
        }

        public async Task<List<WorkOrderError>> FetchErrorsAsync(IErrorPath errorPath, Notification results)
        {
            var errors = await RunRepositoryTaskAsync((connection, notification) =>
            {
                // The builder receives the user profile connection id separately as well as the
                // whole path, and returns the statement plus its parameter array.
                var result = _sqlBuilder.CreateSelectStatement(errorPath.UserProfileConnectionId, errorPath);

                var queryResult = connection.Query<WorkOrderError>(result.Statement, result.Parameters);

                return queryResult;
            }, results);

            return errors;
        }

        public async Task<List<WorkOrderError>> FetchErrorsForUserProfileConnectionAsync(int userProfileConnectionId, Notification results)
        {
            var errors = await RunRepositoryTaskAsync((connection, notification) =>
            {
                const string sql = SqlConstants.FetchAllWorkOrderErrors;

                var queryResult = connection.Query<WorkOrderError>(sql, userProfileConnectionId);

                return queryResult;
            }, results);

            return errors;
        }

        /// <summary>
        /// COUNT without GROUP BY returns exactly one row, holding 0 when the work order has no
        /// errors, so FirstOrDefault picks that row.
        /// </summary>
        public async Task<WorkOrderErrorCount> FetchWorkOrderErrorCountAsync(int workOrderId, Notification results)
        {
            var errorCounts = await RunRepositoryTaskAsync((connection, notification) =>
            {
                const string sql = SqlConstants.FetchWorkOrderErrorCount;

                var queryResult = connection.Query<WorkOrderErrorCount>(sql, workOrderId);

                return queryResult;

            }, results);

            // Null is returned when the task produced no list or when the results notification is
            // invalid after the await. Callers must handle a null count.
            if(errorCounts == null || !results.IsValid())
            {
                return null;
            }

            return errorCounts.FirstOrDefault();
        }

        /// <summary>
        /// Pairs with the grouped query: each returned item is one work order with a non-zero
        /// count.
        /// </summary>
        public async Task<List<WorkOrderErrorCount>> FetchWorkOrderErrorCounts(int userProfileConnectionId, Notification results)
        {
            var errorCounts = await RunRepositoryTaskAsync((connection, notification) =>
            {
                const string sql = SqlConstants.FetchWorkOrderErrorCounts;

                var queryResult = connection.Query<WorkOrderErrorCount>(sql, userProfileConnectionId);

                return queryResult;

            }, results);

            return errorCounts;
        }

        public bool HasDownloadErrors(IDbConnection connection, int workOrderId, Notification results)
        {
            var taskName = $"Errors Repository: Has download errors for {workOrderId}";

            var errors = RunRepositoryTaskOnCurrentThread(notification =>
            {
                const string sql = SqlConstants.HasDownloadErrors;

                // The argument order must match the three placeholders: work order id,
                // DownloadSave, DownloadDelete.
                var queryResult = connection.ExecuteScalar<bool>(sql, workOrderId, ErrorType.DownloadSave, ErrorType.DownloadDelete);

                return queryResult;

            }, results, taskName);

            return errors;
        }

        public async Task<bool> HasErrorsForUserProfileConnection(int userProfileConnectionId, Notification results)
        {
            var hasErrors = await RunRepositoryTaskAsync((connection, notification) =>
            {
                const string sql = SqlConstants.HasErrorsForUserProfileConnection;

                // True as soon as any error row exists for this user profile connection, whatever
                // its work order or type.
                var queryResult = connection.ExecuteScalar<bool>(sql, userProfileConnectionId);

                return queryResult;

            }, results);

            return hasErrors;
        }

        public Notification SaveError(IDbConnection connection, IErrorPath errorPath, ErrorType errorType, string error)
        {
            var taskName = $"Errors Repository: Save WorkOrder Errors:{ConstructMessage(errorPath, errorType, error)}";

            // This overload takes a parameterless action, because CreateWorkOrderError uses the
            // caller's connection rather than one supplied by the runner.
            var notification = RunRepositoryTaskOnCurrentThread(() =>
            {
                CreateWorkOrderError(connection, errorPath, errorType, error);

                return;
            }, taskName);

            return notification;
        }

        public async Task<Notification> SaveErrorAsync(IErrorPath errorPath, ErrorType errorType, string error)
        {
            var taskName = $"Errors Repository: Save WorkOrder Errors:{ConstructMessage(errorPath, errorType, error)}";

            // The connection passed to the lambda comes from RunRepositoryTaskAsync and is used
            // for the delete, insert and savepoint in CreateWorkOrderError.
            var notification = await RunRepositoryTaskAsync((connection) =>
            {
                CreateWorkOrderError(connection, errorPath, errorType, error);

                return;
            }, taskName);

            return notification;
        }

        /// <summary>
        /// Synchronous counterpart of FetchErrorsAsync(IErrorPath, ...), using the same builder
        /// select on the caller's connection.
        /// </summary>
        public List<WorkOrderError> FetchErrors(IDbConnection connection, IErrorPath errorPath, Notification results)
        {
            var errors = RunRepositoryTaskOnCurrentThread(notification =>
            {
                var result = _sqlBuilder.CreateSelectStatement(errorPath.UserProfileConnectionId, errorPath);

                var queryResult = connection.Query<WorkOrderError>(result.Statement, result.Parameters);

                return queryResult;
            }, results);

            return errors;
        }
        /// <summary>
        /// Deletes whatever the builder's statement matches for this path and type. The return
        /// value is always true and carries no information about how many rows went.
        /// </summary>
        private bool ClearWorkOrderErrors(IDbConnection connection, IErrorPath errorPath, ErrorType errorType)
        {
            var result = _sqlBuilder.CreateDeleteStatement(errorPath, errorType);
            connection.Execute(result.Statement, result.Parameters);

            return true;
        }

        /// <summary>
        /// Builds a diagnostic string for task names. UserProfileConnectionId and Classification
        /// are always included; ids are added only when they have values. For example, user profile
        /// connection 5 with work order 12 and type DownloadSave gives " UserProfileConnectionId =5
        /// Classfication =… WorkOrderId =12 ErrorType =DownloadSave".
        /// </summary>
        private string ConstructMessage(IErrorPath errorPath, ErrorType? errorTypeType, string error)
        {
            var result = $" UserProfileConnectionId ={errorPath.UserProfileConnectionId}";

            result += $" Classfication ={errorPath.Classification}";

            if (errorPath.WorkOrderId.HasValue)
            {
                result += $" WorkOrderId ={errorPath.WorkOrderId}";
            }

            if (errorPath.TaskId.HasValue)
            {
                result += $" TaskId ={errorPath.TaskId}";
            }

            if (errorPath.LabourId.HasValue)
            {
                result += $" TaskLabourId ={errorPath.LabourId}";
            }

            if (errorPath.SpareId.HasValue)
            {
                result += $" TaskSpareId ={errorPath.SpareId}";
            }

            if (errorPath.DocumentId.HasValue)
            {
                result += $" DocumentId ={errorPath.DocumentId}";
            }

            // Every caller in this class passes a non-null error type, so the type is always
            // appended here.
            if (errorTypeType.HasValue)
            {
                result += $" ErrorType ={errorTypeType}";
            }

            // Delete paths pass null, so no " Error =" part appears in their task names.
            if (!string.IsNullOrEmpty(error))
            {
                result += " Error =" + error;
            }

            return result;
        }

        /// <summary>
        /// Copies every path field onto the model, including WorkOrderDowntimeId, which
        /// ConstructMessage does not print.
        /// </summary>
        private WorkOrderError CreateError(IErrorPath errorPath, ErrorType errorType, string error)
        {
            var result = new WorkOrderError
            {
                Classification = errorPath.Classification,
                UserProfileConnectionId = errorPath.UserProfileConnectionId,
                WorkOrderId = errorPath.WorkOrderId,
                WorkTaskId = errorPath.TaskId,
                WorkTaskLabourId = errorPath.LabourId,
                WorkTaskSpareId = errorPath.SpareId,
                DocumentId = errorPath.DocumentId,
                WorkOrderDowntimeId = errorPath.WorkOrderDowntimeId,
                ErrorType = errorType,
                Error = error
            };

            return result;
        }

        private void CreateWorkOrderError(IDbConnection connection, IErrorPath errorPath, ErrorType errorType, string error)
        {
            // The savepoint groups the clear and the insert, so both steps take effect together on
            // this connection.
            var pointId = connection.SaveTransactionPoint();

            // Clearing rows with the same path and type first means saving an error again for the
            // same path and type replaces the old row instead of adding beside it.
            ClearWorkOrderErrors(connection, errorPath, errorType);

            var workOrderError = CreateError(errorPath, errorType, error);

            var result = _sqlBuilder.CreateInsertStatement(workOrderError);

            connection.Execute(result.Statement, result.Parameters);
            // Release is reached only after both the delete and the insert have run without
            // throwing.
            connection.Release(pointId);

            // The event is raised after the savepoint is released. The new error is passed as
            // updated and the deleted list is empty.
            RaiseUpdatedEvent(new List<WorkOrderError> { workOrderError }, new List<WorkOrderError>());
        }

        /// <summary>
        /// For each error with a work order id, this removes the work order entry, the work task
        /// entry keyed by that work order id, and the work-order spares entry. An error with a task
        /// id also removes that task's spares entry.
        /// </summary>
        private void InvalidateCaches(List<WorkOrderError> updatedErrors)
        {
            foreach (var updatedError in updatedErrors)
            {
                if (updatedError.WorkOrderId.HasValue)
                {
                    // With ?., a null WorkOrders cache skips the whole call, including the
                    // ResolveKey argument, so a missing cache is ignored without throwing.
                    _cache.WorkOrders?.Remove(_cache.WorkOrders.ResolveKey(updatedError.WorkOrderId.Value));
                    _cache.WorkTasks?.Remove(_cache.WorkTasks.ResolveKey(updatedError.WorkOrderId.Value));
                    _cache.Spares?.Remove(SparesCacheKeyFactory.CreateWorkOrderKey(updatedError.WorkOrderId));
                }

                if (updatedError.WorkTaskId.HasValue)
                {
                    _cache.Spares?.Remove(SparesCacheKeyFactory.CreateTaskKey(updatedError.WorkTaskId));
                }
            }
        }

        private void RaiseUpdatedEvent(List<WorkOrderError> updatedErrors, List<WorkOrderError> deletedErrors)
        {
            // Updated and deleted errors are merged so both kinds evict the same related cache
            // entries.
            var errors = new List<WorkOrderError>();
            errors.AddRange(updatedErrors);
            errors.AddRange(deletedErrors);

            InvalidateCaches(errors);

            var eventArgs = new WorkOrderErrorsCollectionUpdatedEventArgs(updatedErrors, deletedErrors);
            // Publishing comes after invalidation, so subscribers that re-read through the cache
            // find the stale entries already gone.
            Mxp.Messenger.Publish(new WorkOrderErrorsUpdatedEvent(this, eventArgs));      
        }
    }
}
