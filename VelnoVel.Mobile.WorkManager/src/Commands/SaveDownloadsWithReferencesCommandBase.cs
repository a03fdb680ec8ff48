/*
 * Saves server-downloaded records of type T together with the reference data they point to, inside
 * one database connection on a background thread. ExecuteAsync copies the input into the
 * ExecutionContext, then loads existing reference data and headers, finds new reference data and
 * splits headers into inserts and updates. After a transaction save point it inserts reference
 * data, links headers to it, inserts then updates headers, and finally cleans up and publishes.
 * Subclasses supply each step, and the shared ExecutionContext carries state between them. A
 * SQLite exception in any step rolls the connection back and is returned as a notification.
 */
namespace VelnoVel.Mobile.WorkManager.Commands
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Core;
    using Models;
    using VelnoVel.Mobile.Plugins.Storage;
    using VelnoVel.Core;
    using Repositories;

    public abstract class SaveDownloadsWithReferencesCommandBase<T>
        where T : IDownloadModel
    {
        protected SaveDownloadsWithReferencesCommandBase(IDbStore dbStore, IOfflineStore offlineStore)
        {
            Check.ArgumentNotNull(dbStore);
            Check.ArgumentNotNull(offlineStore);

            DbStore = dbStore;
            OfflineStore = offlineStore;
            ReferenceDataRepository = offlineStore.ReferenceData;
        }

        protected IDbStore DbStore { get; }

        protected IOfflineStore OfflineStore { get; }

        protected IReferenceDataRepository ReferenceDataRepository { get; }

        protected abstract void CleanupAndPublish(ExecutionContext<T> executionContext, IDbConnection connection);

        protected abstract void FetchPreExistingReferenceData(ExecutionContext<T> executionContext,
            IDbConnection connection);

        protected abstract void FindHeadersToSave(ExecutionContext<T> executionContext, IDbConnection connection);

        protected abstract void FindReferenceDataToSave(ExecutionContext<T> executionContext, IDbConnection connection);

        /// <summary>
        /// Checks that the context and record list are not null and that every record has a
        /// ServerId; an empty list passes these checks and is still copied into executionContext.
        /// </summary>
        protected virtual void Initialise(
            SaveDownloadsContext<T> context,
            ExecutionContext<T> executionContext)
        {
            Check.ArgumentNotNull(context);
            Check.ArgumentNotNull(context.DownloadedRecords);
            Check.Assert(context.DownloadedRecords.All(x => x.ServerId.HasValue),
                () => "ServerId must be set on downloaded records.");

            executionContext.UserProfileConnectionId = context.UserProfileConnectionId;
            executionContext.ServerRecords = context.DownloadedRecords;
        }

        protected async Task<ApplicationCommandResult> ExecuteAsync(SaveDownloadsContext<T> commandContext,
            ExecutionContext<T> executionContext)
        {
            Initialise(commandContext, executionContext);

            // An empty download returns a default result without opening a connection, although
            // Initialise has already filled executionContext.
            if (commandContext.DownloadedRecords.Count <= 0)
            {
                return new ApplicationCommandResult();
            }

            var notification = await RunDatabaseConnectionTaskAsync(executionContext,
                (connection, context) =>
                {
                    CollectDataToPersist(context, connection);

                    // The save point brackets only PersistData, so the collection queries run
                    // outside it; if persisting throws a SQLite exception, Release is skipped and
                    // the catch in RunDatabaseConnectionTaskAsync rolls back.
                    var transactionPoint = connection.SaveTransactionPoint();
                    PersistData(context, connection);
                    connection.Release(transactionPoint);
                    return Notification.Success();
                });

            return new ApplicationCommandResult(notification);
        }

        protected abstract void InsertHeaderRecords(ExecutionContext<T> executionContext,
            IDbConnection connection);

        /// <summary>
        /// Inserts the new reference rows, then reads back their mobile ids and, for each inserted
        /// record, adds it to existingReferenceRecords and sets its Id, so header linking can
        /// resolve old and new references from one dictionary. Ids are fetched by dictionary key
        /// but looked up by ServerId, so each key must equal its record's ServerId; for example,
        /// key 42 with ServerId 42 gets Id = referenceServerIds[42], and a server id missing from
        /// the fetched map throws KeyNotFoundException.
        /// </summary>
        protected void InsertReferenceData<TReference>(ExecutionContext<T> executionContext, IDbConnection connection,
            Dictionary<long, TReference> referenceRecordsToInsert, Dictionary<long, TReference> existingReferenceRecords)
            where TReference : class, IReferenceModel, new()
        {
            // update the database.
            ReferenceDataRepository.InsertReferenceRecords(connection,
                referenceRecordsToInsert.Select(x => x.Value).ToList());

            // update the records mapping and the serverId / MobileId lookup cache..
            var referenceServerIds = FetchReferenceIdsForServerIds(executionContext, connection,
                referenceRecordsToInsert);
            foreach (var vr in referenceRecordsToInsert)
            {
                existingReferenceRecords[vr.Key] = vr.Value;
                vr.Value.Id = referenceServerIds[vr.Value.ServerId];
            }
        }

        protected abstract void InsertReferenceData(ExecutionContext<T> executionContext, IDbConnection connection);

        private void CollectDataToPersist(ExecutionContext<T> executionContext, IDbConnection connection)
        {
            // first load in all the data that already exists for validation purposes
            // setting in place headers/records that already exist.
            FetchPreExistingData(executionContext, connection);

            // now we can iterate the server downloaded records, selecting and cataloging
            // the reference data that didnt already exist.
            FindReferenceDataToSave(executionContext, connection);

            // now we have our structure, we can then start to iterate the header records..
            // splitting out the records we were passed as new.. and the ones that already exist.
            FindHeadersToSave(executionContext, connection);
        }

        private void FetchPreExistingData(ExecutionContext<T> executionContext, IDbConnection connection)
        {
            FetchPreExistingReferenceData(executionContext, connection);

            RefreshHeaderRecords(executionContext, connection);
        }

        /// <summary>
        /// Returns an empty map without querying when there is nothing to insert; otherwise joins
        /// the dictionary keys into one string (keys 5 and 9 give "5,9") and asks the repository
        /// for mobile ids in the table mapped for TReference, scoped to the user profile
        /// connection.
        /// </summary>
        private Dictionary<long, int> FetchReferenceIdsForServerIds<TReference>(
            ExecutionContext<T> executionContext, IDbConnection connection, Dictionary<long, TReference> insertRecords)
            where TReference : class, IReferenceModel, new()
        {
            if (insertRecords.Count <= 0)
            {
                return new Dictionary<long, int>();
            }

            var tableName = ReferenceModelMap.GetDatabaseTableName<TReference>();
            var commaSeparatedServerIds = string.Join(",", insertRecords.Select(x => x.Key));

            return ReferenceDataRepository.FetchMobileIdsForServerIds(connection, executionContext.UserProfileConnectionId, tableName, commaSeparatedServerIds);
        }

        /// <summary>
        /// Reference data goes in before headers are linked and saved, so header references can
        /// point at rows that now exist.
        /// </summary>
        private void PersistData(ExecutionContext<T> executionContext, IDbConnection connection)
        {
            // persist our basic "reference" records
            InsertReferenceData(executionContext, connection);

            // now we can iterate the headers and set their references..
            SetHeaderReferences(executionContext, connection);

            // persist the header records
            SaveHeaders(executionContext, connection);

            // finally, cleanup the missing records ONLY if all was successful.
            CleanupAndPublish(executionContext, connection);
        }

        protected abstract void RefreshHeaderRecords(ExecutionContext<T> executionContext, IDbConnection connection);

        /// <summary>
        /// Runs action on a thread-pool thread using a connection that is disposed at the end, and
        /// merges the notification it returns into result. Only SQLiteException is caught; it
        /// triggers a rollback, records the message and is logged, while other exceptions propagate
        /// to the awaiting caller.
        /// </summary>
        private async Task<Notification> RunDatabaseConnectionTaskAsync(
            ExecutionContext<T> executionContext,
            System.Func<IDbConnection, ExecutionContext<T>, Notification> action)
        {
            return await Task.Run(() =>
            {
                var result = new Notification();
                const string logMsg = "SaveDownloadsCommandBas: Saving downloaded records";

                if (!string.IsNullOrEmpty(logMsg))
                {
                    Mxp.Logger.Debug(logMsg);
                }

                using (var connection = DbStore.CreateConnection("RunDatabaseConnectionTaskAsync"))
                {
                    try
                    {
                        result.AddRange(action(connection, executionContext));
                    }
                    catch (SQLite.SQLiteException ex)
                    {
                        connection.Rollback();
                        result.Add(new NotificationItem(ex.Message));
                        Mxp.Logger.Error(ex,
                            "SaveDownloadsCommandBas: Saving downloaded records - FAILED");
                    }
                }

                return result;
            }).ConfigureAwait(false);
        }

        private void SaveHeaders(ExecutionContext<T> executionContext, IDbConnection connection)
        {
            InsertHeaderRecords(executionContext, connection);
            UpdateHeaderRecords(executionContext, connection);
        }

        protected abstract void SetHeaderReferences(ExecutionContext<T> executionContext, IDbConnection connection);

        protected abstract void UpdateHeaderRecords(ExecutionContext<T> executionContext, IDbConnection connection);
    }
}
