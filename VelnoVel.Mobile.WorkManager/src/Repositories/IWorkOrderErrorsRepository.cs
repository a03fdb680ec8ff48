/*
 * Declares storage for work order errors, addressed by an IErrorPath with an ErrorType, by work
 * order id, or by user profile connection id. Several operations come in two forms: a synchronous
 * one on a caller-supplied IDbConnection and an async one without it. Reads fill a supplied
 * Notification and writes return one.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface IWorkOrderErrorsRepository
    {
        /// <summary>
        /// Labour and work order download errors are both cleared by collections of int local ids.
        /// </summary>
        Notification ClearLabourDownloadErrors(IDbConnection connection, IEnumerable<int> labourIds);
        Notification ClearWorkOrderDownloadErrors(IDbConnection connection, IEnumerable<int> workOrderIds);
        Notification DeleteErrors(IDbConnection connection, IErrorPath errorPath, ErrorType errorType);
        Task<Notification> DeleteErrorsAsync(IErrorPath errorPath, ErrorType errorType);
        Task<List<WorkOrderError>> FetchErrorsAsync(IErrorPath errorPath, Notification results);
        Task<List<WorkOrderError>> FetchErrorsAsync(int workOrderId, Notification results);
        Task<List<WorkOrderError>> FetchErrorsForUserProfileConnectionAsync(int userProfileConnectionId, Notification results);
        /// <summary>
        /// Returns one count per work order of the connection. FetchWorkOrderErrorCountAsync
        /// returns the count for a single work order.
        /// </summary>
        Task<List<WorkOrderErrorCount>> FetchWorkOrderErrorCounts(int userProfileConnectionId, Notification results);
        Task<WorkOrderErrorCount> FetchWorkOrderErrorCountAsync(int workOrderId, Notification results);
        /// <summary>
        /// Synchronous check on a caller-supplied connection, reporting problems into results while
        /// returning a bool.
        /// </summary>
        bool HasDownloadErrors(IDbConnection connection, int workOrderId, Notification results);
        Task<bool> HasErrorsForUserProfileConnection(int userProfileConnectionId, Notification results);
        Notification SaveError(IDbConnection connection, IErrorPath errorPath, ErrorType errorType, string error);
        Task<Notification> SaveErrorAsync(IErrorPath errorPath, ErrorType errorType, string error);
        /// <summary>
        /// Deletes by a set of int ids, whereas DeleteErrorsAsync deletes by error path and type.
        /// </summary>
        Task<Notification> DeleteErrorsWithoutRaisingEventAsync(HashSet<int> ids);
    }
}
