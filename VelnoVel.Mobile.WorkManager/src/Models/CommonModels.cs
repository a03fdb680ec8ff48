/*
 * Shared enums, a constant and small interfaces for the work manager models. Some enums carry an
 * EntityValue attribute next to an explicit number, and wherever that happens here the attribute
 * value equals the number. Enums without explicit values are numbered from 0 in the listed order.
 */
using MvvmCross.Commands;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Converters;

namespace VelnoVel.Mobile.WorkManager.Models
{
    public enum BarcodeInputMethodType
    {
        [EntityValue(0)] ScannedIn = 0,
        [EntityValue(1)] TypedIn = 1,
        [EntityValue(2)] Skipped = 2
    }

    /// <summary>
    /// Has no explicit values, so WorkOrder is 0, Task 1, StockItem 2 and CodedNonStockItem 3.
    /// </summary>
    public enum BarcodeFromType
    {
        WorkOrder,
        Task,
        StockItem,
        CodedNonStockItem
    }

    /// <summary>
    /// The numbers follow the listed order, from AwaitingApproval at 0 to Cancelled at 4.
    /// </summary>
    public enum BaseStatusDescription
    {
        [EntityValue(0)] AwaitingApproval = 0,
        [EntityValue(1)] Approved = 1,
        [EntityValue(2)] Completed = 2,
        [EntityValue(3)] Closed = 3,
        [EntityValue(4)] Cancelled = 4
    }

    /// <summary>
    /// NotApplicable is 0 and therefore the default value.
    /// </summary>
    public enum ExpressFeedbackDocumentMandatoryOption
    {
        NotApplicable = 0,
        OnStart = 1,
        OnStop = 2,
        OnPause = 3,
        OnResume = 4,
        OnSubmit = 5
    }

    public enum DocumentClassification
    {
        DocumentLink = 0,
        Attachment = 1,
        Signoff = 2
    }

    public enum WorkTaskSpareFilter
    {
        All,
        Stock,
        NonStock,
        Other,
        Errors
    }

    public enum DownloadProcessStatus
    {
        ToDownload, 
        Downloading,
        Downloaded
    }

    /// <summary>
    /// The values go up in steps of 10, with values ending in 5 in between (Read 15, StartTask 95,
    /// DeleteWorkOrderDowntime 115, DeleteTaskSpare 135), which leaves room to add members without
    /// renumbering. The declaration order matches the numeric order.
    /// </summary>
    public enum ChangeType
    {
        Create = 10,
        Read = 15,
        Start = 20,
        Pause = 30, 
        Resume = 40,
        Stop = 50,
        Save = 60,
        RenameDocument = 70,
        SaveDocumentContent = 80,
        DeleteDocument = 90,
        StartTask = 95,
        SaveTask = 100,
        SaveWorkOrderDowntime = 110,
        DeleteWorkOrderDowntime = 115,
        SaveTaskLabour = 120,
        SaveTaskSpare = 130,
        DeleteTaskSpare = 135,
        SignOff = 140,
        Submit = 150
    }

    public enum ListType
    {
        WorkOrders,
        Tasks,
        Spares
    }

    public enum TasksFilter
    {
        All,
        Done,
        NotDone,
        Errors
    }

    /// <summary>
    /// NotChosen is 0, so a new, unset value means that no choice has been made.
    /// </summary>
    public enum DocumentWaiverOption
    {
        NotChosen = 0,
        NoNotCompleted = 1,
        YesCompleted = 2,
    }

    public enum AssetLookupResult
    {
        None,
        Barcode,
        SearchMatch,
        FreeText
    }

    public enum AssetLookupOrigin
    {
        WorkOrderFeedback,
        WorkOrderCreate
    }

    /// <summary>
    /// The numbers do not rank severity: 2 and 5 are the critical bounds and 3 and 4 the warning
    /// bounds, so compare by member rather than by size.
    /// </summary>
    public enum MonitoringPointReadingStatus
    {
        [EntityValue(0)] None = 0,
        [EntityValue(1)] ReadingOk = 1,
        [EntityValue(2)] UpperCriticalBoundExceeded = 2,
        [EntityValue(3)] UpperWarningBoundExceeded = 3,
        [EntityValue(4)] LowerWarningBoundExceeded = 4,
        [EntityValue(5)] LowerCriticalBoundExceeded = 5
    }

    public enum TaskType
    {
        MainTask,
        SubTask,
        FollowupTask
    }

    public enum ListSortOrder
    {
        Ascending, 
        Descending
    }

    /// <summary>
    /// Pdf includes the leading dot, which matches what Path.GetExtension returns for a name ending
    /// in .pdf; an upper-case .PDF is different under ordinal comparison.
    /// </summary>
    public static class FileTypeExtensions
    {
        public const string Pdf = ".pdf";
    }

    /// <summary>
    /// Values go in steps of 10 from Upload at 10 to Validation at 40; 0 is not a member.
    /// </summary>
    public enum ErrorType
    {
        Upload = 10,
        DownloadSave = 20,
        DownloadDelete = 30,
        Validation = 40
    }

    /// <summary>
    /// Uses the same numbers as SyncRecordChangeType, so an int cast between the two keeps Insert,
    /// Update and Delete aligned.
    /// </summary>
    public enum CrudAction
    {
        Insert = 0,
        Update = 1,
        Delete = 2
    }

    /// <summary>
    /// None is 0; ArtisanAndClient is a separate value, 3, and the enum is not declared as flags.
    /// </summary>
    public enum WorkSignOffSignatureOption
    {
        [EntityValue(0)] None = 0,
        [EntityValue(1)] Artisan = 1,
        [EntityValue(2)] Client = 2,
        [EntityValue(3)] ArtisanAndClient = 3
    }

    public enum TemplateOption
    {
        Supporting,
        WorkOrderTemplate,
        SignOff,
        WorkTaskTemplate,
        WorkTaskSpareTemplate
    }

    /// <summary>
    /// Valid is 0, so an unset TokenStatus reads as Valid.
    /// </summary>
    public enum TokenStatus
    {
        Valid,
        Expired,
        DoesNotExist
    }

    /// <summary>
    /// Exposes two MvvmCross commands, one for each waiver button.
    /// </summary>
    public interface IWorkOrderDocumentWaiverItem
    {
        IMvxCommand NoNotCompletedButtonClickedCommand { get; }
        IMvxCommand YesCompletedButtonClickedCommand { get; }
    }

    /// <summary>
    /// The local Id is int? and ServerId is long?, so either can be unset.
    /// </summary>
    public interface IDownloadModel
    {
        int? Id { get; set; }
        long? ServerId { get; set; }
    }

    /// <summary>
    /// Here Description is read-only and ServerId is a non-nullable long, unlike IDownloadModel.
    /// </summary>
    public interface ILookupModel
    {
        string Code { get; set; }
        string Description { get; }
        int? Id { get; set; }
        long ServerId { get; set; }
        int? UserProfileConnectionId { get; set; }
    }

    /// <summary>
    /// Has the same members as ILookupModel, except that Description can also be set.
    /// </summary>
    public interface IReferenceModel
    {
        string Code { get; set; }
        string Description { get; set; }
        int? Id { get; set; }
        long ServerId { get; set; }
        int? UserProfileConnectionId { get; set; }
    }
}
