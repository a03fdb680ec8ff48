/*
 * Declares local storage and state changes for work orders. It covers fetches, offline saves and
 * asset changes, list settings, and lifecycle actions such as read, start, pause, resume, stop,
 * submit and sign-off. Upload confirmation and undo are keyed by change log entries. Lifecycle
 * actions take a GPS position as well-known text. Members taking an IDbConnection run on the
 * caller's connection; the rest are async.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.Plugins.Storage;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface IWorkOrderRepository
    {
        Task<Notification> ChangeOfflineWorkOrderAssetAsync(int workOrderId, Asset assetChanges);
        Notification ConfirmWorkOrderUpload(IDbConnection connection, int userProfileConnectionId, WorkOrderChangeLogEntry entry, WorkOrder uploadedWorkOrder, bool removeWorkOrder);
        Task<Notification> DeleteWorkOrderBaseRecordAsync(int workOrderId);

        /// <summary>
        /// Takes the table name and the server id filter as plain strings, not a typed list, and
        /// returns long keys with int values.
        /// </summary>
        Dictionary<long, int> FetchMobileIdsForServerIds(IDbConnection connection, int userProfileConnectionId, string tableName, string serverIdsFilter);
        WorkOrder FetchWorkOrder(IDbConnection connection, int workOrderId);
        Task<List<Asset>> FetchWorkOrderAssetsAsync(int userProfileConnectionId);
        /// <summary>
        /// useCache defaults to true, so callers pass false to bypass whatever caching the
        /// implementation does.
        /// </summary>
        Task<WorkOrder> FetchWorkOrderAsync(int workOrderId, bool useCache = true);
        Task<WorkOrder> FetchWorkOrderFromBaseAsync(int workOrderId);
        Task<WorkOrdersListSettings> FetchWorkOrderListSettingsAsync(int userProfileConnectionId, Notification results);
        Task<List<WorkOrder>> FetchWorkOrdersAsync(int userProfileConnectionId);
        /// <summary>
        /// Pause takes the preconfigured reason id before the free-text reason, while StartAsync
        /// takes them in the opposite order, so positional arguments must be checked.
        /// </summary>
        Task<Notification> PauseAsync(int workOrderId, string gpsPositionWellKnownText, int? preconfiguredReasonId, string reason);
        Task<Notification> ResumeAsync(int workOrderId, string gpsPositionWellKnownText);
        Task<Notification> ReadAsync(int workOrderId, string gpsPositionWellKnownText);
        Task<Notification> SaveOfflineWorkOrderAsync(int userProfileConnectionId, WorkOrder workOrder);
        Task<Notification> SaveWorkOrderListSettingsAsync(WorkOrdersListSettings settings);
        /// <summary>
        /// Sign-off takes the document's metadata and its content as a separate Stream.
        /// </summary>
        Task<Notification> SignOffAsync(WorkOrderDocument document, Stream documentContent, string gpsPositionWellKnownText);
        Task<Notification> StartAsync(int workOrderId, string gpsPositionWellKnownText, string reason, int? preconfiguredReasonId, BarcodeInputMethodType? barcodeInputMethod);
        Task<Notification> StopAsync(int workOrderId, string gpsPositionWellKnownText);
        Task<Notification> SubmitAsync(int workOrderId, string gpsPositionWellKnownText);
        Task<Notification> UndoOfflineWorkOrderChangesAsync(int userProfileConnectionId, WorkOrderChangeLogEntry changeLogEntry);
    }
}
