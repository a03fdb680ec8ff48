/*
 * Declares the calls the mobile app makes on a remote work-order service, on top of the members
 * inherited from IDocumentDownloadService. Every member takes an
 * IOperationContext<WorkManagerContext>. Members that return data (an entity, a nullable id or a
 * string) also take a Notification that results are written into. Members that only change state
 * return a Notification instead. The work-order state changes (read, start, pause, resume, stop,
 * sign off, submit) each take the work-order id, the time of the change and a GPS position string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Services
{
    public interface IExpressFeedbackService : IDocumentDownloadService
    {
        Task<Notification> DeleteWorkOrderAttachment(long workOrderId, long recordFileId, IOperationContext<WorkManagerContext> context);
        Task<Notification> DeleteWorkOrderDowntimeAsync(WorkOrderDowntime workOrderDowntime, IOperationContext<WorkManagerContext> context);
        Task<Notification> DeleteWorkTaskSpareAsync(WorkTaskSpare spare, IOperationContext<WorkManagerContext> context);
        /// <summary>
        /// The returned options and the Notification passed in are separate channels, so callers
        /// should check both.
        /// </summary>
        Task<SystemOptions> FetchSystemOptionsAsync(Notification results, IOperationContext<WorkManagerContext> context);
        Task<AssetComponent> GetAssetComponentAsync(long id, Notification results, IOperationContext<WorkManagerContext> context);
        /// <summary>
        /// Unlike its neighbours, this takes the context before the Notification, so positional
        /// callers must keep this order.
        /// </summary>
        Task<WorkManagerProfile> GetMobileProfileAsync(IOperationContext<WorkManagerContext> context, Notification results);
        Task<WorkOrder> GetWorkOrderAsync(long id, Notification results, IOperationContext<WorkManagerContext> context);
        /// <summary>
        /// The returned id is a nullable long, so an implementation can return no id; the outcome
        /// is reported through results.
        /// </summary>
        Task<long?> InsertWorkLabourItemAsync(WorkTaskLabour labourItem, Notification results, IOperationContext<WorkManagerContext> context);
        /// <summary>
        /// Sends the work order together with its list of documents in one call, returning a
        /// nullable id like the other inserts.
        /// </summary>
        Task<long?> InsertWorkOrderAsync(WorkOrder workOrder, List<WorkOrderDocument> documents, Notification results, IOperationContext<WorkManagerContext> context);
        Task<long?> InsertWorkOrderDowntimeAsync(WorkOrderDowntime workOrderDowntime, Notification results, IOperationContext<WorkManagerContext> context);
        Task<long?> InsertWorkTaskSpareAsync(WorkTaskSpare spare, Notification results, IOperationContext<WorkManagerContext> context);
        /// <summary>
        /// Both the free-text reason and the optional preconfigured reason id are taken; the id
        /// comes after the context, not beside the reason.
        /// </summary>
        Task<Notification> PauseAsync(long id, DateTime workPausedOn, string gpsPosition, string reason, IOperationContext<WorkManagerContext> context, long? preconfiguredReasonServerId);
        /// <summary>
        /// Identifies the attachment by work order id, server document id and document version, all
        /// required here.
        /// </summary>
        Task<Notification> RenameWorkOrderAttachmentAsync(long workOrderId, long serverDocumentId, int documentVersion, string fileName, IOperationContext<WorkManagerContext> context);
        Task<Notification> ResumeWorkOrderAsync(long id, DateTime workResumedOn, string gpsPosition, IOperationContext<WorkManagerContext> context);
        Task<Notification> ReadWorkOrderAsync(long id, DateTime workReadOn, string gpsPosition, IOperationContext<WorkManagerContext> context);
        Task<Notification> SaveWorkLabourItemAsync(WorkTaskLabour labourItem, IOperationContext<WorkManagerContext> context);
        Task<Notification> SaveWorkOrderAsync(WorkOrder workOrder, IOperationContext<WorkManagerContext> context);
        /// <summary>
        /// The CrudAction picks the kind of change, and serverDocumentId is nullable here while
        /// RenameWorkOrderAttachmentAsync requires one.
        /// </summary>
        Task<long?> SaveWorkOrderAttachmentAsync(long workOrderId, Stream dataStream, string fileName, long? serverDocumentId, int documentVersion, CrudAction action, Notification results, IOperationContext<WorkManagerContext> context);
        Task<Notification> SaveWorkTaskAsync(WorkTask task, IOperationContext<WorkManagerContext> context);
        Task<Notification> SignoffAsync(long id, DateTime signedOffOn, string gpsPosition, IOperationContext<WorkManagerContext> context);
        /// <summary>
        /// Takes the same reason pair as PauseAsync, plus an optional BarcodeInputMethodType.
        /// </summary>
        Task<Notification> StartAsync(long id, DateTime workStartedOn, string gpsPosition, string reason, IOperationContext<WorkManagerContext> context, long? preconfiguredReasonServerId, BarcodeInputMethodType? barcodeInputMethod);
        /// <summary>
        /// Repeats StartAsync's parameters, with the work order id and the task's server id in
        /// front.
        /// </summary>
        Task<Notification> StartWorkTaskAsync(long workOrderId, long workTaskServerId, DateTime workStartedOn, string gpsPosition, string reason, IOperationContext<WorkManagerContext> context, long? preconfiguredReasonServerId, BarcodeInputMethodType? barcodeInputMethod);
        Task<Notification> StopAsync(long id, DateTime workStoppedOn, string gpsPosition, IOperationContext<WorkManagerContext> context);
        Task<Notification> SubmitWorkOrderAsync(long id, DateTime workSubmittedOn, string gpsPosition, IOperationContext<WorkManagerContext> context);
        Task<Notification> UpdateWorkOrderDowntimeAsync(WorkOrderDowntime workOrderDowntime, IOperationContext<WorkManagerContext> context);
        Task<Notification> UpdateWorkTaskSpareAsync(WorkTaskSpare spare, IOperationContext<WorkManagerContext> context);
        /// <summary>
        /// Returns a string rather than a numeric id; any problems go into results.
        /// </summary>
        Task<string> UploadTemporaryDocumentAsync(Stream dataStream, Notification results, IOperationContext<WorkManagerContext> context);
    }
}
