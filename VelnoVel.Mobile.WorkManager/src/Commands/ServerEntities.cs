/*
 * Defines the shapes of records the server sends during synchronization, each marked with
 * IHttpEntity, and for most of them a method that copies the values into a new local Models
 * object. Every conversion method maps the server's Id to the model's ServerId, so local rows keep
 * the server key they came from. The conversions only read properties that are already filled in,
 * build a fresh object on each call and share no state. Apart from a few renamed members, values
 * are copied unchanged, nulls included.
 */
using System;
using VelnoVel.Core;
using VelnoVel.Core.Net.Http;
using VelnoVel.Core.Net.Http.Formatting;
using RestSharp.Portable;
using VelnoVel.Mobile.WorkManager.Sync;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    /// <summary>
    /// Server-side entity representations that have no use outside of SynchronizeCommand.
    /// Each of these entities are placed here to make it easy to alter them in one place
    /// when they may be altered on the server. 
    /// </summary>
    public class ServerWorkTask : IHttpEntity
    {
        public string AssetPath { get; set; }

        public string AssetSeqNumPath { get; set; }

        public string AssetTaskCode { get; set; }

        public string AssetTaskDescription { get; set; }

        public string AssetTaskDescriptionLong { get; set; }

        /// <summary>
        /// Nullable short, so a missing sequence number stays null in the local model rather than
        /// becoming 0.
        /// </summary>
        public short? AssetTaskSequenceNumber { get; set; }

        public DateTime? CompletedOn { get; set; }

        public double? CompletedOnMeterReading { get; set; }

        public string ComponentPath { get; set; }

        public string ComponentSeqNumPath { get; set; }

        /// <summary>
        /// Server key of the follow-up task, copied as is to the model's FollowUpTaskId.
        /// </summary>
        public long? FollowUpTaskId { get; set; }

        public short? FollowUpTaskSequenceNumber { get; set; }
        /// <summary>
        /// The four FollowUpTaskTriggerWhen flags are nullable and copied one to one, so null,
        /// false and true all reach the model unchanged.
        /// </summary>
        public bool? FollowUpTaskTriggerWhenLower1Exceeded { get; set; }

        public bool? FollowUpTaskTriggerWhenLower2Exceeded { get; set; }

        public bool? FollowUpTaskTriggerWhenUpper1Exceeded { get; set; }

        public bool? FollowUpTaskTriggerWhenUpper2Exceeded { get; set; }

        public long? FollowUpWorkOrderId { get; set; }

        /// <summary>
        /// Nullable here, but AsWorkTask reads Id.Value, so a task with no Id makes the conversion
        /// throw InvalidOperationException.
        /// </summary>
        public long? Id { get; set; }

        public bool? InspectionPassed { get; set; }

        public bool? IsComplete { get; set; }

        public bool? IsReadingRequired { get; set; }

        /// <summary>
        /// Copied into the model's MeterReadingUnitOfMeasurementCode, not into a property of the
        /// same name.
        /// </summary>
        public string MeterUnitOfMeasurementCode { get; set; }

        public double? MonitoringPointLowerCriticalBound { get; set; }

        public double? MonitoringPointLowerWarningBound { get; set; }

        public long? MonitoringPointReadingId { get; set; }

        public double? MonitoringPointReadingValue { get; set; }

        public bool? MonitoringPointTypeBoundsBasedOnReferenceValue { get; set; }

        public bool? MonitoringPointTypeHasLowerCriticalBound { get; set; }

        public bool? MonitoringPointTypeHasLowerWarningBound { get; set; }

        public bool? MonitoringPointTypeHasUpperCriticalBound { get; set; }

        public bool? MonitoringPointTypeHasUpperWarningBound { get; set; }

        public string MonitoringPointUnitOfMeasurementCode { get; set; }

        public double? MonitoringPointUpperCriticalBound { get; set; }

        public double? MonitoringPointUpperWarningBound { get; set; }

        public string Notes { get; set; }

        /// <summary>
        /// Copied into the model's WorkOrderCode; the model has no ParentCode property set here.
        /// </summary>
        public string ParentCode { get; set; }

        public long? ParentWorkOrderId { get; set; }

        public short? SequenceNumber { get; set; }

        public long? SubTaskId { get; set; }

        public short? SubTaskSequenceNumber { get; set; }

        public string TaskAssetBarcode { get; set; }

        public string TaskAssetCode { get; set; }

        public string TaskAssetDescription { get; set; }

        public string TaskComponentCode { get; set; }

        public string TaskComponentDescription { get; set; }

        /// <summary>
        /// Copied into the model's AssetTaskId, so the server's TaskId and the model's ServerId
        /// (from Id) are two separate keys.
        /// </summary>
        public long? TaskId { get; set; }

        public bool? TaskIsInspection { get; set; }

        public bool? TaskIsMandatory { get; set; }

        public bool? TaskIsNonUsageBasedReadingRequired { get; set; }

        public string TaskMeterCode { get; set; }

        public string TaskMeterDescription { get; set; }

        public long? TaskMeterId { get; set; }

        public string TaskMonitoringPointCode { get; set; }

        public string TaskMonitoringPointDescription { get; set; }

        public long? TaskMonitoringPointId { get; set; }

        /// <summary>
        /// Copied as a raw nullable int with no enum cast, unlike the classification in
        /// ServerWorkOrderPreconfiguredReason.
        /// </summary>
        public int? TaskSchedulingKind { get; set; }

        public int? TaskSchedulingMethod { get; set; }

        /// <summary>
        /// Not nullable, unlike most members here, so it always holds a number, 0 by default, and
        /// the model always receives one.
        /// </summary>
        public int Version { get; set; }

        /// <summary>
        /// userConnectionId is not part of the server record, so the caller supplies it and it is
        /// stored as UserProfileConnectionId, tying the task to that connection. Each call returns
        /// a new WorkTask.
        /// </summary>
        public Models.WorkTask AsWorkTask(int userConnectionId)
        {
            // Name changes in this initializer are Id to ServerId, TaskId to AssetTaskId,
            // MeterUnitOfMeasurementCode to MeterReadingUnitOfMeasurementCode and ParentCode to
            // WorkOrderCode; every other value keeps its name.
            return new Models.WorkTask
            {
                UserProfileConnectionId = userConnectionId,
                ServerId = Id.Value,
                AssetPath = AssetPath,
                AssetSeqNumPath = AssetSeqNumPath,
                AssetTaskId = TaskId,
                AssetTaskCode = AssetTaskCode,
                AssetTaskDescription = AssetTaskDescription,
                AssetTaskDescriptionLong = AssetTaskDescriptionLong,
                AssetTaskSequenceNumber = AssetTaskSequenceNumber,
                CompletedOn = CompletedOn,
                CompletedOnMeterReading = CompletedOnMeterReading,
                ComponentPath = ComponentPath,
                ComponentSeqNumPath = ComponentSeqNumPath,
                FollowUpTaskId = FollowUpTaskId,
                FollowUpTaskSequenceNumber = FollowUpTaskSequenceNumber,
                FollowUpTaskTriggerWhenLower1Exceeded = FollowUpTaskTriggerWhenLower1Exceeded,
                FollowUpTaskTriggerWhenLower2Exceeded = FollowUpTaskTriggerWhenLower2Exceeded,
                FollowUpTaskTriggerWhenUpper1Exceeded = FollowUpTaskTriggerWhenUpper1Exceeded,
                FollowUpTaskTriggerWhenUpper2Exceeded = FollowUpTaskTriggerWhenUpper2Exceeded,
                FollowUpWorkOrderId = FollowUpWorkOrderId,
                InspectionPassed = InspectionPassed,
                IsComplete = IsComplete,
                IsReadingRequired = IsReadingRequired,
                MeterReadingUnitOfMeasurementCode = MeterUnitOfMeasurementCode,
                MonitoringPointLowerCriticalBound = MonitoringPointLowerCriticalBound,
                MonitoringPointLowerWarningBound = MonitoringPointLowerWarningBound,
                MonitoringPointReadingId = MonitoringPointReadingId,
                MonitoringPointReadingValue = MonitoringPointReadingValue,
                MonitoringPointTypeBoundsBasedOnReferenceValue = MonitoringPointTypeBoundsBasedOnReferenceValue,
                MonitoringPointTypeHasLowerCriticalBound = MonitoringPointTypeHasLowerCriticalBound,
                MonitoringPointTypeHasLowerWarningBound = MonitoringPointTypeHasLowerWarningBound,
                MonitoringPointTypeHasUpperCriticalBound = MonitoringPointTypeHasUpperCriticalBound,
                MonitoringPointTypeHasUpperWarningBound = MonitoringPointTypeHasUpperWarningBound,
                MonitoringPointUnitOfMeasurementCode = MonitoringPointUnitOfMeasurementCode,
                MonitoringPointUpperCriticalBound = MonitoringPointUpperCriticalBound,
                MonitoringPointUpperWarningBound = MonitoringPointUpperWarningBound,
                WorkOrderCode = ParentCode,
                SequenceNumber = SequenceNumber,
                SubTaskId = SubTaskId,
                SubTaskSequenceNumber = SubTaskSequenceNumber,
                TaskAssetCode = TaskAssetCode,
                TaskAssetDescription = TaskAssetDescription,
                TaskComponentCode = TaskComponentCode,
                TaskComponentDescription = TaskComponentDescription,
                TaskIsInspection = TaskIsInspection,
                TaskIsMandatory = TaskIsMandatory,
                TaskMeterCode = TaskMeterCode, 
                TaskMeterDescription = TaskMeterDescription,
                TaskMeterId = TaskMeterId,
                TaskMonitoringPointCode = TaskMonitoringPointCode,
                TaskMonitoringPointDescription = TaskMonitoringPointDescription,
                TaskMonitoringPointId = TaskMonitoringPointId,
                TaskSchedulingKind = TaskSchedulingKind,
                TaskSchedulingMethod = TaskSchedulingMethod,
                Version = Version,
                TaskIsNonUsageBasedReadingRequired = TaskIsNonUsageBasedReadingRequired,
                Notes = Notes,
                TaskAssetBarcode = TaskAssetBarcode
            };
        }
    }

    /// <summary>
    /// Lookup record whose conversion keeps only the server key, code and description.
    /// </summary>
    public class ServerFailureType : IHttpEntity
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public long Id { get; set; }
        public int Version { get; set; }

        /// <summary>
        /// Version is not passed on; the local lookup gets ServerId, Code and Description.
        /// </summary>
        public Models.LookupFailureType AsFailureType()
        {
            return new Models.LookupFailureType
            {
                ServerId = Id,
                Code = Code,
                Description = Description
            };
        }
    }

    /// <summary>
    /// Lookup record that points to its failure type through FailureTypeId.
    /// </summary>
    public class ServerFailure : IHttpEntity
    {
        public string Code { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Becomes FailureTypeServerId, so the local failure refers to its type by server key, not
        /// by a local key.
        /// </summary>
        public long FailureTypeId { get; set; }
        public long Id { get; set; }
        public int Version { get; set; }

        /// <summary>
        /// Builds a new LookupFailure; the link to the failure type stays a server key.
        /// </summary>
        public Models.LookupFailure AsFailure()
        {
            return new Models.LookupFailure
            {
                ServerId = Id,
                Code = Code,
                Description = Description,
                FailureTypeServerId = FailureTypeId
            };
        }
    }

    /// <summary>
    /// Lookup record converted the same way as ServerFailureType: server key, code and description
    /// only.
    /// </summary>
    public class ServerRepairType : IHttpEntity
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public long Id { get; set; }
        public int Version { get; set; }

        public Models.LookupRepairType AsRepairType()
        {
            return new Models.LookupRepairType
            {
                ServerId = Id,
                Code = Code,
                Description = Description
            };
        }
    }

    /// <summary>
    /// Lookup record converted to a LookupRootCause with server key, code and description.
    /// </summary>
    public class ServerRootCause : IHttpEntity
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public long Id { get; set; }
        public int Version { get; set; }

        public Models.LookupRootCause AsRootCause()
        {
            return new Models.LookupRootCause
            {
                ServerId = Id,
                Code = Code,
                Description = Description
            };
        }
    }

    /// <summary>
    /// Lookup record that also carries a classification and an ordering number.
    /// </summary>
    public class ServerWorkOrderPreconfiguredReason : IHttpEntity
    {
        /// <summary>
        /// Kept as an int here and cast to PreconfiguredReasonClassification during conversion; the
        /// cast does not check that the number names a defined member, so such a number is kept as
        /// is.
        /// </summary>
        public int Classification { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public long Id { get; set; }
        /// <summary>
        /// Non-nullable int copied to the model's SequenceNumber, so a missing value arrives as 0.
        /// </summary>
        public int SequenceNumber { get; set; }
        public int Version { get; set; }

        public Models.LookupWorkOrderPreconfiguredReason AsWorkOrderPreconfiguredReason()
        {
            return new Models.LookupWorkOrderPreconfiguredReason
            {
                ServerId = Id,
                Code = Code,
                Description = Description,
                Classification = (PreconfiguredReasonClassification) Classification,
                SequenceNumber = SequenceNumber
            };
        }
    }

    /// <summary>
    /// Unlike the other lookups in this document it has no Version member.
    /// </summary>
    public class ServerTypeOfWork : IHttpEntity
    {
        /// <summary>
        /// Nullable, and copied unchanged to the model's Class.
        /// </summary>
        public int? Class { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public long Id { get; set; }
        /// <summary>
        /// The Require flags are nullable and copied one to one, so null is kept as null rather
        /// than read as false.
        /// </summary>
        public bool? RequireFailedComponent { get; set; }
        public bool? RequireFailure { get; set; }
        public bool? RequireFailureType { get; set; }
        public bool? RequireRepairType { get; set; }
        public bool? RequireRootCause { get; set; }
        /// <summary>
        /// Stored as UserDefinedStateServerId, a server key, not a local key.
        /// </summary>
        public long? UserDefinedStateId { get; set; }

        public Models.LookupTypeOfWork AsTypeOfWork()
        {
            return new Models.LookupTypeOfWork
            {
                ServerId = Id,
                Code = Code,
                Description = Description,
                Class = Class,
                UserDefinedStateServerId = UserDefinedStateId,
                RequireFailedComponent = RequireFailedComponent,
                RequireFailureType = RequireFailureType,
                RequireFailure = RequireFailure,
                RequireRepairType = RequireRepairType,
                RequireRootCause = RequireRootCause
            };
        }
    }

    /// <summary>
    /// Holds two keys: Id for this entry and WorkOrderStatusId for the status it names.
    /// </summary>
    public class ServerSystemOptionsApplicableWorkOrderStatus : IHttpEntity
    {
        public long Id { get; set; }
        public string WorkOrderStatusCode { get; set; }
        public string WorkOrderStatusDescription { get; set; }
        public long WorkOrderStatusId { get; set; }

        /// <summary>
        /// Id becomes ServerId and WorkOrderStatusId becomes WorkOrderStatusServerId; the status
        /// code and description are stored as plain Code and Description.
        /// </summary>
        public Models.SystemOptionsApplicableWorkOrderStatus AsSystemOptionsApplicableWorkOrderStatus()
        {
            return new Models.SystemOptionsApplicableWorkOrderStatus
            {
                ServerId = Id,
                WorkOrderStatusServerId = WorkOrderStatusId,
                Code = WorkOrderStatusCode,
                Description = WorkOrderStatusDescription
            };
        }
    }

    /// <summary>
    /// Carries only a nullable Id and has no conversion method.
    /// </summary>
    public class ServerWorkManagerProfile : IHttpEntity
    {
        public long? Id { get; set; }
    }

    /// <summary>
    /// Lookup record converted to a LookupTimeLossReason with server key, code and description;
    /// Version is not passed on.
    /// </summary>
    public class ServerTimeLossReason : IHttpEntity
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public long Id { get; set; }
        public int Version { get; set; }
        public Models.LookupTimeLossReason AsTimeLossReason()
        {
            return new Models.LookupTimeLossReason
            {
                ServerId = Id,
                Code = Code,
                Description = Description
            };
        }
    }
}
