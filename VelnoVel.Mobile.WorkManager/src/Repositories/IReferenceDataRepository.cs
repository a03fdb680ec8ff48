/*
 * Declares generic reference data access keyed by server id. It maps server ids to local ids for a
 * named table, fetches and inserts records of any IReferenceModel type, and runs a cleanup.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface IReferenceDataRepository
    {
        /// <summary>
        /// Returns long server ids mapped to int mobile ids for the given table and filter string.
        /// </summary>
        Dictionary<long, int> FetchMobileIdsForServerIds(IDbConnection connection, int userProfileConnectionId, string tableName, string serverIdsFilter);
        Dictionary<long, T> FetchReferenceDataByServerId<T>(IDbConnection connection, int userProfileConnectionId) where T : class, IReferenceModel, new();
        void InsertReferenceRecords<T>(IDbConnection connection, List<T> referenceRecords) where T : class, IReferenceModel, new();

        Task<Notification> CleanupAsync();
    }
}
